/*
 * Shows learning-center videos; each row shows a thumbnail and title until it is tapped, and then
 * a WebView in the row loads the video URL. The adapter tracks which holder is currently playing.
 * A holder's click action, attached on its first bind, stops the previous holder and records the
 * new one, so only one row plays at a time. Rebinding the playing holder to another position stops
 * it and clears the selection. A WebView load error goes to the adapter's callback, and then the
 * row returns to its preview state.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using MelneLin.ViewModels.Ray;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Object = Java.Lang.Object;

namespace MelneLin.Android.Adapters
{
    public class LearningCenterAdapter : BaseRecyclerViewAdapter<LearningCenterItem, LearningCenterAdapter.LearningCenterHolder>
    {
        private readonly Action<WebResourceError> _onItemWebViewError;
        /// <summary>
        /// The holder whose WebView is showing a video, or null when no row is playing.
        /// </summary>
        private LearningCenterHolder _selectedHolder;

        public class LearningCenterHolder : BaseViewHolder
        {
            private readonly WebView _webView;
            private readonly ImageView _preview;
            private readonly View _dimmedView;
            private readonly TextView _title;

            private readonly ErrorHandlingClient _webViewClient;
            private bool _isShowingVideo;
            private Action<WebResourceError> _onWebViewError;

            /// <summary>
            /// Passes page load errors to a settable callback after the default handling has run.
            /// </summary>
            private class ErrorHandlingClient : WebViewClient
            {
                public Action<WebResourceError> OnWebViewError { get; set; }

                public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
                {
                    base.OnReceivedError(view, request, error);

                    OnWebViewError?.Invoke(error);
                }
            }

            public LearningCenterHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
            {
                _webView = itemView.FindViewById<WebView>(Resource.Id.web_view);
                _preview = itemView.FindViewById<ImageView>(Resource.Id.image);
                _dimmedView = itemView.FindViewById<View>(Resource.Id.dimmed);
                _title = itemView.FindViewById<TextView>(Resource.Id.title);

                // JavaScript and a chrome client are enabled for the video page. The error client
                // is kept in a field so the OnWebViewError property can reach it.
                _webView.Settings.JavaScriptEnabled = true;
                _webView.SetWebViewClient(_webViewClient = new ErrorHandlingClient());
                _webView.SetWebChromeClient(new WebChromeClient());
            }

            public Action<LearningCenterHolder> OnItemViewClickAction { get; set; }

            public Action<WebResourceError> OnWebViewError
            {
                get => _webViewClient.OnWebViewError;
                // The setter wraps the given callback so every load error also resets the row. The
                // getter returns that wrapper, so a null check such as ??= sees that a callback is
                // already set.
                set
                {
                    _webViewClient.OnWebViewError = error =>
                    {
                        value(error);

                        Recycle();
                    };
                }
            }

            public void Bind()
            {
                // Picasso loads the thumbnail into the preview without a fade; an empty URL skips
                // the load.
                if (!string.IsNullOrEmpty(ViewModel.ThumbnailUrl))
                {
                    Square.Picasso.Picasso.Get().Load(global::Android.Net.Uri.Parse(ViewModel.ThumbnailUrl)).NoFade()
                        .Into(_preview); 
                }
                
                _title.Text = ViewModel.Title;
            }

            protected override void OnItemViewClick(object sender, EventArgs e)
            {
                // A second tap on a playing row is ignored, so the video is not reloaded.
                if (_isShowingVideo)
                {
                    return;
                }

                _isShowingVideo = true;

                // The adapter is notified first, so it can stop any other playing row before this
                // one starts.
                OnItemViewClickAction(this);

                var learningCenterItem = (LearningCenterItem) DataContext;

                _webView.Visibility = ViewStates.Visible;

                _webView.LoadUrl(learningCenterItem.VideoUrl);

                _preview.Visibility = _dimmedView.Visibility = ViewStates.Invisible;
            }

            public void Recycle()
            {
                _isShowingVideo = false;

                // Loading a blank page replaces the video page so playback stops. The preview and
                // the dimming layer then cover the row again.
                _webView.LoadUrl("about:blank");

                _webView.Visibility = ViewStates.Invisible;

                _preview.Visibility = _dimmedView.Visibility = ViewStates.Visible;
            }
        }

        public LearningCenterAdapter(IMvxAndroidBindingContext bindingContext,
            Action<WebResourceError> onItemWebViewError) : base(bindingContext)
        {
            _onItemWebViewError = onItemWebViewError;
        }

        /// <summary>
        /// Holders are created without the adapter's callbacks and receive them in
        /// OnBindViewHolder.
        /// </summary>
        protected override Func<View, IMvxAndroidBindingContext, LearningCenterHolder> BindableViewHolderCreator =>
            (v, c) => new LearningCenterHolder(v, c);

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            var h = (LearningCenterHolder) holder;

            // If the selected holder is being rebound, it now shows a different item, so its video
            // is stopped and the selection cleared. For example, a playing row scrolled off screen
            // whose holder is reused at another position is reset here.
            if (h == _selectedHolder)
            {
                h.Recycle();
                _selectedHolder = null;
            }

            h.Bind();

            // The click and error callbacks are attached only on a holder's first bind, because
            // ??= keeps them after that. The click action stops the previous selection before
            // recording the new one.
            h.OnItemViewClickAction ??= newSelectedHolder =>
            {
                _selectedHolder?.Recycle();
                _selectedHolder = newSelectedHolder;
            };

            h.OnWebViewError ??= _onItemWebViewError;
        }
    }
}
