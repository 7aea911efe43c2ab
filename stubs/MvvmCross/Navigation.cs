// Stand-in for MvvmCross's navigation service (MvvmCross.Navigation) and the presenter contract
// (MvvmCross.Presenters): view models are loaded through IMvxViewModelLoader and handed to the
// platform's presenter; navigations awaiting a result end when the view model closes.
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
    /// <summary>
    /// Arguments of a navigation, passed on to the view model loader (callers pass none).
    /// </summary>
    public class MvxNavigateEventArgs : EventArgs
    {
    }
}

namespace MvvmCross.Presenters
{
    /// <summary>
    /// Shows and closes views. The platform registers one in the IoC container; navigation hands it
    /// an <see cref="MvxViewModelInstanceRequest"/> whose ViewModelInstance is the loaded view model.
    /// The view calls the view model's ViewCreated, ViewAppearing/ViewAppeared, ViewDisappearing/
    /// ViewDisappeared and ViewDestroy.
    /// </summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);

        Task<bool> Close(IMvxViewModel viewModel);

        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }
}

namespace MvvmCross.Presenters.Hints
{
    /// <summary>
    /// Asks the presenter to close views down to (and including) the given view model type.
    /// </summary>
    public class MvxPopPresentationHint : MvxPresentationHint
    {
        public MvxPopPresentationHint(Type viewModelToPopTo, bool animated = true) : base(null)
        {
            ViewModelToPopTo = viewModelToPopTo;
            Animated = animated;
        }

        public Type ViewModelToPopTo { get; }

        public bool Animated { get; }
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate(IMvxViewModel viewModel);

        Task<bool> Navigate(Type viewModelType);

        Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param);

        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel;

        Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModel;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel;

        Task<bool> Close(IMvxViewModel viewModel);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);

        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader)
        {
            _viewModelLoader = viewModelLoader;
        }

        /// <summary>
        /// Looked up on each call, so the platform may register it at any time; null means no views.
        /// </summary>
        protected virtual IMvxViewPresenter Presenter =>
            Mvx.IoCProvider.TryResolve<IMvxViewPresenter>(out var presenter) ? presenter : null;

        public Task<bool> Navigate(IMvxViewModel viewModel) => Show(viewModel);

        public Task<bool> Navigate(Type viewModelType) =>
            Show(_viewModelLoader.LoadViewModel(new MvxViewModelRequest(viewModelType), null));

        public Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param) =>
            Show(_viewModelLoader.LoadViewModel(new MvxViewModelRequest(viewModelType), param, null));

        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel =>
            Navigate(typeof(TViewModel));

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel =>
            Navigate(typeof(TViewModel), param);

        public Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModel =>
            ShowForResult<TResult>(_viewModelLoader.LoadViewModel(new MvxViewModelRequest<TViewModel>(), null));

        public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel =>
            ShowForResult<TResult>(_viewModelLoader.LoadViewModel(new MvxViewModelRequest<TViewModel>(), param, null));

        /// <summary>
        /// Closes the view through the presenter; without one the view model is destroyed here.
        /// </summary>
        public async Task<bool> Close(IMvxViewModel viewModel)
        {
            var presenter = Presenter;
            if (presenter == null)
            {
                viewModel.ViewDestroy(true);
                return true;
            }

            return await presenter.Close(viewModel);
        }

        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
        {
            viewModel.CloseCompletionSource?.TrySetResult(result);
            return Close(viewModel);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint) =>
            Presenter?.ChangePresentation(hint) ?? Task.FromResult(false);

        private async Task<bool> Show(IMvxViewModel viewModel)
        {
            var presenter = Presenter;
            return presenter == null || await presenter.Show(new MvxViewModelInstanceRequest(viewModel));
        }

        /// <summary>
        /// Shows the view model and waits until it closes: the result given to Close, or the
        /// default when it is destroyed (cancelled) without one.
        /// </summary>
        private async Task<TResult> ShowForResult<TResult>(IMvxViewModel viewModel)
        {
            var resultViewModel = viewModel as IMvxViewModelResult<TResult>
                                  ?? throw new InvalidOperationException($"{viewModel.GetType().FullName} returns no {typeof(TResult).Name}");
            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            resultViewModel.CloseCompletionSource = completion;

            await Show(viewModel);

            try
            {
                return await completion.Task is TResult result ? result : default;
            }
            catch (OperationCanceledException)
            {
                return default;
            }
        }
    }
}
