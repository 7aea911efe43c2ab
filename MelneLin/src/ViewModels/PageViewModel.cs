/*
 * Base view models for MvvmCross pages. PageViewModel holds injected services, a page state with
 * error text, a cancellation token and subscriptions that are torn down when the view is
 * destroyed. Its PerformAsync runs an action and turns that action's exceptions into logs,
 * dialogs, logout or interaction events. PageViewModel<TParameter> stores the parameter given to
 * Prepare, and PageViewModelResult<TResult> cancels a pending close result when the view finishes.
 * PageViewModel<TParameter, TResult> combines both and makes derived classes supply their own back
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.LifecycleEvents;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using Business.Definitions.Exceptions;
using Business.Definitions.Responses.MyBrinotro;
using Business.Definitions.Types;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels
{
    /// <summary>
    /// ViewModel базового класса страницы
    /// </summary>
    public abstract class PageViewModel : MvxViewModel
    {
        /// <summary>
        /// Cancelled in ViewDestroy; CancellationToken hands out its token so work started by the
        /// page can stop once the view goes away.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private string _pageError;
        private PageStateType _state;

        protected PageViewModel(IMvxNavigationService navigationService, ILogger logger)
        {
            NavigationService = navigationService;
            Logger = logger;
            NavigateBackCommand = new MvxAsyncCommand(() => navigationService.Close(this));
            _cancellationTokenSource = new CancellationTokenSource();
            ViewInteractionLocal = new ExtendedInteraction<BaseInteractionResult>();
            ValidationInteractionLocal = new ExtendedInteraction<ValidationInteractionResult>();
            // Derived classes add disposables here, and ViewDestroy disposes them; the list itself
            // is never cleared.
            Subscriptions = new List<IDisposable>();
        }

        public ILogger Logger { get; }

        /// <summary>
        /// These are filled by MvvmCross property injection rather than by the constructor, so they
        /// cannot be used inside constructors.
        /// </summary>
        [MvxInject]
        public IMvxTextProvider TextProvider { get; set; }

        [MvxInject]
        public IUserContext UserContext { get; set; }

        [MvxInject]
        public INetworkObserver NetworkObserver { get; set; }

        [MvxInject]
        public IDialogService DialogService { get; set; }

        [MvxInject]
        public IUserService UserService { get; set; }

        [MvxInject]
        public IIdiomNavigationStrategy IdiomNavigationStrategy { get; set; }

        [MvxInject]
        public IViewModelLifecycleObserver ViewModelLifecycleObserver { get; set; }

        public IMvxAsyncCommand NavigateBackCommand { get; protected set; }

        public PageStateType State
        {
            get => _state;
            protected set
            {
                // SetProperty returns false when the value is unchanged, so the error text is
                // cleared only on an actual transition.
                if (!SetProperty(ref _state, value))
                    return;

                // Entering Loading or None clears any earlier error text; every other state leaves
                // it as it was.
                switch (_state)
                {
                    case PageStateType.Loading:
                    case PageStateType.None:
                        PageError = null;
                        break;
                }
            }
        }

        public string PageError
        {
            get => _pageError;
            set => SetProperty(ref _pageError, value);
        }

        public CancellationToken CancellationToken => _cancellationTokenSource?.Token ?? CancellationToken.None;

        /// <summary>
        /// Views subscribe through these read-only interfaces, while subclasses raise events
        /// through the Local properties.
        /// </summary>
        public IExtendedInteraction<BaseInteractionResult> ViewInteraction => ViewInteractionLocal;

        public IExtendedInteraction<ValidationInteractionResult> ValidationInteraction => ValidationInteractionLocal;

        protected ExtendedInteraction<BaseInteractionResult> ViewInteractionLocal { get; }

        protected ExtendedInteraction<ValidationInteractionResult> ValidationInteractionLocal { get; }

        protected IMvxNavigationService NavigationService { get; }

        protected IList<IDisposable> Subscriptions { get; }

        public virtual void OnHardwareBackPressed() =>
            NavigationService.Close(this);
        
        public virtual void ViewAppearedFirstTime()
        {
        }

        /// <summary>
        /// Order: base teardown, then cancel pending work, then dispose subscriptions, then notify
        /// the lifecycle observer.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            _cancellationTokenSource?.Cancel();
            Subscriptions?.ForEach(x => x?.Dispose());

            ViewModelLifecycleObserver.Notify(new ViewModelDestroyedLifecycleEvent(this));
        }

		/// <summary>
		/// The catch order decides the path. A handler registered for the exception's exact runtime
		/// type wins over every other branch, because ContainsKey does not match base types. After
		/// that come validation, human-readable, business and finally any other exception.
		/// </summary>
		protected async Task PerformAsync(ViewModelHandledAction action)
        {
            try
            {
                await action.Action();
            }
            catch (Exception ex) when (action.ExceptionHandlers.ContainsKey(ex.GetType()))
            {
                Logger.LogError(ex, ex.Message);
                await action.ExceptionHandlers[ex.GetType()](ex);
            }
            catch (ValidationException ex)
            {
                Logger.LogError(ex, ex.Message);
                // Validation errors always reach the validation interaction, whatever
                // IsWithInteraction says.
                ValidationInteractionLocal.Raise(new ValidationInteractionResult(false)
                {
                    ValidationResults = ex.Errors
                });
            }
            catch (HumanReadableException ex)
            {
                Logger.LogError(ex, ex.HumanReadableMessage);

                var message = ex.HumanReadableMessage;

                // Shown only when the action asks for interaction; otherwise the error is just
                // logged.
                if (action.IsWithInteraction)
                {
                    // Общие ошибки
                    ViewInteractionLocal.Raise(new BaseInteractionResult(false)
                    {
                        ErrorMessage = message
                    });
                }
            }
            catch (BusinessException ex)
            {
                Logger.LogError(ex, ex.Message);

	            // An unauthorized response overrides the rest. After the dialog is awaited, the
	            // user is logged out and sent to the main screen, and no interaction or registered
	            // handler runs.
	            if (ex is BusinessException<UnauthorizedErrorResponse>)
	            {
		            await DialogService.ShowDialogAsync(new DialogConfig(
			            TextProvider.GetText("UnauthorizedError.Dialog.Title"),
			            TextProvider.GetText("UnauthorizedError.Dialog.Message"),
			            TextProvider.GetText("Common.Dialog.PositiveButton")));

		            UserService.Logout();
		            await IdiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.Main);
		            return;
	            }
	            
                if (action.IsWithInteraction)
                {
                    // NoNetwork gets its own text; every other business error type shares the
                    // common message.
                    var message = ex.Type switch
                    {
                        BusinessExceptionType.NoNetwork =>
                            TextProvider.GetText("ViewModel.BusinessException.NoNetwork"),
                        _ => TextProvider.GetText("ViewModel.BusinessException.CommonError")
                    };

                    // Общие ошибки
                    ViewInteractionLocal.Raise(new BaseInteractionResult(false)
                    {
                        ErrorMessage = message
                    });
                }
                
                // Runs after the interaction is raised. It is reached only for subclasses of
                // BusinessException, since an exception whose type is exactly BusinessException is
                // taken by the first catch when such a handler exists.
                if (action.ExceptionHandlers.ContainsKey(typeof(BusinessException)))
                    await action.ExceptionHandlers[typeof(BusinessException)](ex);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, ex.Message);
                
                // A plain Exception with a handler is taken by the first catch, so this serves
                // other types. Unlike the business branch, the handler runs before the interaction
                // is raised.
                if (action.ExceptionHandlers.ContainsKey(typeof(Exception)))
                    await action.ExceptionHandlers[typeof(Exception)](ex);
                
                if (action.IsWithInteraction)
                {
                    // Общие ошибки
                    ViewInteractionLocal.Raise(new BaseInteractionResult(false)
                    {
                        ErrorMessage = action.CommonErrorMessage ??
                                       TextProvider.GetText("ViewModel.Exception.UnknownError")
                    });
                }
            }
        }
    }
    /// <summary>
    /// ViewModel базового класса страницы с стандартным жизненным циклом 
    /// </summary>
    /// <typeparam name="TParameter">Тип входящего параметра</typeparam>
    public abstract class PageViewModel<TParameter> : PageViewModel, IMvxViewModel<TParameter>
    {
        private TParameter _navigationParameter;

        protected PageViewModel(IMvxNavigationService navigationService, ILogger logger)
            : base(navigationService, logger)
        {
        }

        public TParameter NavigationParameter
        {
            get => _navigationParameter;
            // Private setter: the value arrives only through Prepare, which MvvmCross calls before
            // initialization, and SetProperty raises change notification.
            private set => SetProperty(ref _navigationParameter, value);
        }

        public virtual void Prepare(TParameter parameter)
        {
            NavigationParameter = parameter;
        }
    }

    /// <summary>
    /// ViewModel базового класса страницы с жизненным циклом, возвращающим результат
    /// </summary>
    /// <typeparam name="TResult">Тип результата возвращаемого при навигации назад</typeparam>
    public abstract class PageViewModelResult<TResult> : PageViewModel, IMvxViewModelResult<TResult>
    {
        protected PageViewModelResult(IMvxNavigationService navigationService, ILogger logger)
            : base(navigationService, logger)
        {
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // A result still pending when the view finishes is cancelled, so a caller awaiting it
            // gets a cancellation; after a destroy that is not finishing, the result can still be
            // set later.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted &&
                !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource.TrySetCanceled();

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Required by IMvxViewModelResult; the navigation service uses it to deliver the result
        /// back to the caller.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

	/// <summary>
	/// ViewModel базового класса страницы с стандартным жизненным циклом и возвращающим результат по требованию
	/// </summary>
	/// <typeparam name="TParameter">Тип входящего параметра</typeparam>
	/// <typeparam name="TResult">Тип результата возвращаемого при навигации назад</typeparam>
	public abstract class PageViewModel<TParameter, TResult> : PageViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        protected PageViewModel(IMvxNavigationService navigationService, ILogger logger) : base(navigationService,
            logger)
        {
        }

        /// <summary>
        /// A plain auto-property, so unlike PageViewModel&lt;TParameter&gt;, setting it raises no
        /// property change.
        /// </summary>
        public TParameter NavigationParameter { get; private set; }

        /// <summary>
        /// Hides the base NavigateBackCommand instead of overriding it. Code typed as this class
        /// sees the derived command, while code typed as PageViewModel still gets the one made in
        /// the base constructor.
        /// </summary>
        public abstract IMvxCommand NavigateBackCommand { get; }

        public virtual void Prepare(TParameter parameter) =>
            NavigationParameter = parameter;

		/// <summary>
		/// Hides the virtual base method instead of overriding it, so a call through a
		/// PageViewModel reference runs the base close, not this method.
		/// </summary>
		public abstract void OnHardwareBackPressed();
	}
    
    /// <summary>
    /// ViewModel базового класса табличного  элемента
    /// </summary>
    public abstract class TableItemViewModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Protected, so only derived item view models can be created.
        /// </summary>
        protected TableItemViewModel()
        {
        }
    }
}
