// Stand-in for MvvmCross's view model layer (MvvmCross.ViewModels): property change notification,
// view models and their lifecycle, requests and the view model loader, observable collection,
// interactions, bundles and presentation hints.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    #region Property change notification
    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged, INotifyPropertyChanging
    {
    }

    public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Raised through the main-thread dispatcher; the task completes once handlers have run.
        /// </summary>
        public Task RaisePropertyChanged(string whichProperty) =>
            InvokeOnMainThreadAsync(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty)));

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property) =>
            RaisePropertyChanged(GetPropertyName(property));

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) =>
            SetProperty(ref storage, value, null, propertyName);

        /// <summary>
        /// Stores the value when it differs, raises PropertyChanging and PropertyChanged, then runs
        /// <paramref name="afterChange"/>. Returns false when the value was equal.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, Action afterChange, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
            storage = value;
            RaisePropertyChanged(propertyName);
            afterChange?.Invoke();
            return true;
        }

        protected Task InvokeOnMainThreadAsync(Action action) => MvxMainThread.ExecuteOnMainThreadAsync(action);

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return (body as MemberExpression)?.Member.Name
                   ?? throw new ArgumentException("The expression must name a property", nameof(property));
        }
    }
    #endregion

    #region View models
    public interface IMvxViewModel : IMvxNotifyPropertyChanged
    {
        void Prepare();

        Task Initialize();

        /// <summary>
        /// The running or finished Initialize() started by the loader.
        /// </summary>
        Task InitializeTask { get; set; }

        void ViewCreated();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        /// <summary>
        /// Set by navigation; completing it (or cancelling it) ends the navigation awaiting a result.
        /// </summary>
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public Task InitializeTask { get; set; }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }
    }
    #endregion

    #region Requests and loading
    public class MvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public class MvxPresentationHint
    {
        public MvxPresentationHint(MvxBundle body)
        {
            Body = body ?? new MvxBundle();
        }

        public MvxBundle Body { get; }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; set; }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest() : base(typeof(TViewModel))
        {
        }
    }

    /// <summary>
    /// A request carrying its view model: navigation hands the presenter one of these, so the view
    /// takes <see cref="ViewModelInstance"/> as its view model.
    /// </summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(Type viewModelType) : base(viewModelType)
        {
        }

        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, MvxBundle savedState, MvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, MvxBundle savedState,
            MvxNavigateEventArgs navigationArgs = null);
    }

    /// <summary>
    /// Constructs the view model through the IoC container and runs Prepare(), Prepare(param) when
    /// given, and starts Initialize(). An instance request that already holds its view model returns
    /// it unchanged; otherwise the constructed view model is stored in the request.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        private readonly IMvxIoCProvider _iocProvider;

        public MvxViewModelLoader(IMvxIoCProvider iocProvider)
        {
            _iocProvider = iocProvider;
        }

        /// <summary>
        /// savedState and navigationArgs are ignored in this stub. MvvmCross's loader restores the
        /// view model's saved state from savedState during loading.
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, MvxBundle savedState, MvxNavigateEventArgs navigationArgs = null)
        {
            if (request is MvxViewModelInstanceRequest { ViewModelInstance: { } existing })
                return existing;

            var viewModel = Construct(request);
            viewModel.Prepare();
            return Initialize(request, viewModel);
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, MvxBundle savedState,
            MvxNavigateEventArgs navigationArgs = null)
        {
            if (request is MvxViewModelInstanceRequest { ViewModelInstance: { } existing })
                return existing;

            var viewModel = Construct(request);
            viewModel.Prepare();
            Prepare(viewModel, param);
            return Initialize(request, viewModel);
        }

        private IMvxViewModel Construct(MvxViewModelRequest request) =>
            _iocProvider.IoCConstruct(request.ViewModelType) as IMvxViewModel
            ?? throw new InvalidOperationException($"{request.ViewModelType.FullName} is not a view model");

        private static void Prepare<TParameter>(IMvxViewModel viewModel, TParameter param)
        {
            if (viewModel is IMvxViewModel<TParameter> typed)
            {
                typed.Prepare(param);
                return;
            }

            // The parameter's static type may differ from the one the view model declares.
            var prepare = viewModel.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxViewModel<>))
                .FirstOrDefault(i => param == null ? !i.GetGenericArguments()[0].IsValueType : i.GetGenericArguments()[0].IsInstanceOfType(param))
                ?? throw new InvalidOperationException($"{viewModel.GetType().FullName} takes no parameter of type {param?.GetType().FullName ?? typeof(TParameter).FullName}");
            prepare.GetMethod(nameof(IMvxViewModel<object>.Prepare)).Invoke(viewModel, new object[] { param });
        }

        private static IMvxViewModel Initialize(MvxViewModelRequest request, IMvxViewModel viewModel)
        {
            // MvvmCross wraps Initialize() in a notify task that catches its exceptions. In this
            // stub, an exception thrown synchronously by Initialize() propagates out of
            // LoadViewModel and out of the navigation call. An asynchronous fault is only kept in
            // the stored task.
            viewModel.InitializeTask = viewModel.Initialize();

            if (request is MvxViewModelInstanceRequest instanceRequest)
                instanceRequest.ViewModelInstance = viewModel;

            return viewModel;
        }
    }
    #endregion

    #region Collections and interactions
    /// <summary>
    /// Observable collection with range operations: AddRange raises a single Add, ReplaceWith a single Reset.
    /// Its change events reach their handlers on the main thread.
    /// </summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            if (items == null)
                throw new ArgumentNullException(nameof(items));

            CheckReentrancy();
            var newItems = items.ToList();
            var startIndex = Count;
            foreach (var item in newItems)
                Items.Add(item);

            // One Add carrying all added items at their starting index.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, startIndex));
        }

        public virtual void ReplaceWith(IEnumerable<T> items)
        {
            if (items == null)
                throw new ArgumentNullException(nameof(items));

            CheckReentrancy();
            var newItems = items.ToList();
            Items.Clear();
            foreach (var item in newItems)
                Items.Add(item);

            RaiseReset();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) =>
            MvxMainThread.ExecuteOnMainThreadAsync(() => base.OnCollectionChanged(e));

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }

    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        /// <summary>
        /// MvvmCross's MvxInteraction&lt;T&gt; has a Raise(T) method that fires Requested. This
        /// stub has no Raise, so nothing in it ever raises Requested.
        /// </summary>
        public event EventHandler<MvxValueEventArgs<T>> Requested;
    }
    #endregion
}
