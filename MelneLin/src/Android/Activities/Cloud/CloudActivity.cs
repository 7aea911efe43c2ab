/*
 * Plays the packaged cloud.mp4 asset in a loop and offers a mute toggle and a button bound to the
 * view model's landing command. OnCreate builds the player, attaches it to the PlayerView, and
 * binds the player's volume and the mute button's icon to IsVideoMuted. OnResume and OnPause start
 * and stop playback along with the activity, and OnDestroy releases the player.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using MelneLin.Android.Views.UiControls;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Cloud;
using DynamicData.Binding;
using Google.Android.Material.AppBar;
using Google.Android.Material.Button;
using Java.Interop;
using MelneLin.Converters;
using MelneLin.Helpers;
using MelneLin.Android.Helpers;
using Google.Android.Material.TextField;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Square.Picasso;
using Xamarin.Essentials;
using Android.Net;
using Com.Google.Android.Exoplayer2.UI;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Upstream;
using Com.Google.Android.Exoplayer2.Util;
using Com.Google.Android.Exoplayer2.Source;

namespace MelneLin.Android.Activities.Cloud
{
    /// <summary>
    /// The listed configuration changes, rotation among them, are handled without recreating the
    /// activity, so the player built in OnCreate keeps running.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.FullUser, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Keyboard | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class CloudActivity : BaseActivity<CloudViewModel>
    {
        /// <summary>
        /// Holds the player from OnCreate until OnDestroy releases it; OnResume and OnPause expect
        /// it to be non-null.
        /// </summary>
        private PlayerView _video;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.CloudActivity);

            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);

            Toolbar.Title = "Brinotro Cloud";
            Toolbar.Background = null;

            _video = FindViewById<PlayerView>(Resource.Id.video);
            var muteButton = FindViewById<MaterialButton>(Resource.Id.muteButton);
            var landingButton = FindViewById<MaterialButton>(Resource.Id.landingButton);

            // The player must be attached before the bindings below cast _video.Player to
            // SimpleExoPlayer.
            _video.Player = GetVideoPlayer();

            landingButton.Text = ViewModel.TextProvider.GetText("Cloud.LandingButton");

            var bindingSet = CreateBindingSet();

            // A muted state gives volume 0 and an unmuted state gives 1; for example, IsVideoMuted
            // false plays at full volume.
            bindingSet
                .Bind((SimpleExoPlayer)_video.Player)
                .For(x => x.Volume)
                .To(vm => vm.IsVideoMuted)
                .WithConversion(new AnyExpressionConverter<bool, float>(x => x ? 0 : 1));

            // Binds by the registered target name ImageButtonIconResourceBinding, showing ic_mute
            // while muted and ic_volume otherwise.
            bindingSet
                .Bind(muteButton)
                .For("ImageButtonIconResourceBinding")
                .To(vm => vm.IsVideoMuted)
                .WithConversion(new AnyExpressionConverter<bool, int>(x => x ? Resource.Drawable.ic_mute : Resource.Drawable.ic_volume));

            bindingSet.Bind(muteButton)
                .For(x => x.BindClick())
                .To(vm => vm.TriggerVideoVolumeCommand);

            bindingSet.Bind(landingButton)
                .For(x => x.BindClick())
                .To(vm => vm.GoToLandingCommand);

            bindingSet.Apply();
        }

        /// <summary>
        /// The null check covers a destroy that happens before OnCreate found the view. Player is
        /// cleared after Release so the view no longer refers to a released player.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_video == null)
                return;

            _video.Player?.Release();
            _video.Player = null;
        }

        /// <summary>
        /// Resumes the view and restarts playback each time the activity returns to the foreground.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            _video.OnResume();
            _video.Player.PlayWhenReady = true;
        }

        /// <summary>
        /// Pauses the view and stops playback while the activity is not in the foreground.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            _video.OnPause();
            _video.Player.PlayWhenReady = false;
        }

        private SimpleExoPlayer GetVideoPlayer()
        {
            var player = new SimpleExoPlayer.Builder(this).Build();
            // The user agent comes from the package name and is passed to the data source factory.
            var userAgent = Util.GetUserAgent(this, PackageName);

            IMediaSource mediaSource = new ProgressiveMediaSource.Factory(
                 new DefaultDataSourceFactory(this, userAgent)).CreateMediaSource(
                 Uri.Parse("file:///android_asset/cloud.mp4"));

            player.Prepare(mediaSource);

            // 1 is ExoPlayer's REPEAT_MODE_ONE, which replays the single clip without end.
            player.RepeatMode = 1;
            player.PlayWhenReady = true;
            // The player starts silent, and the Volume binding then sets the volume from
            // IsVideoMuted.
            player.Volume = 0;

            return player;
        }
    }
}
