// Stand-in for MvvmCross's commands (MvvmCross.Commands): sync and async commands over delegates
// that honour canExecute.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();

        void Execute();

        bool CanExecute();
    }

    public interface IMvxCommand<T> : ICommand
    {
        void RaiseCanExecuteChanged();

        void Execute(T parameter);

        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() =>
            MvxMainThread.ExecuteOnMainThreadAsync(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));

        protected static T ToParameter<T>(object parameter) => parameter == null ? default : (T)parameter;
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute?.Invoke() ?? true;

        public bool CanExecute(object parameter) => CanExecute();

        public void Execute()
        {
            if (CanExecute())
                _execute();
        }

        public void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;

        public bool CanExecute(object parameter) => CanExecute(ToParameter<T>(parameter));

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        public void Execute(object parameter) => Execute(ToParameter<T>(parameter));
    }

    /// <summary>
    /// Runs an async delegate. With <c>isSynced</c> executions are serialized: while one runs the
    /// command cannot execute and further requests are ignored.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _isSynced;
        private int _running;

        protected MvxAsyncCommandBase(bool isSynced)
        {
            _isSynced = isSynced;
        }

        protected bool IsBlocked => _isSynced && Volatile.Read(ref _running) > 0;

        protected async Task RunAsync(Func<Task> execution)
        {
            if (_isSynced && Interlocked.CompareExchange(ref _running, 1, 0) != 0)
                return;

            if (_isSynced)
                RaiseCanExecuteChanged();

            try
            {
                await execution();
            }
            finally
            {
                if (_isSynced)
                {
                    Volatile.Write(ref _running, 0);
                    RaiseCanExecuteChanged();
                }
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// In this stub, isSynced defaults to false, so overlapping taps run the delegate
        /// concurrently. MvvmCross's own async command takes allowConcurrentExecutions as its third
        /// argument, and its default of false blocks a second execution while one is running.
        /// </summary>
        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool isSynced = false) : base(isSynced)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => !IsBlocked && (_canExecute?.Invoke() ?? true);

        public bool CanExecute(object parameter) => CanExecute();

        public Task ExecuteAsync(object parameter = null) => CanExecute() ? RunAsync(_execute) : Task.CompletedTask;

        /// <summary>
        /// Fire-and-forget, as a tap runs it; a failure surfaces like an unhandled event handler's.
        /// </summary>
        public async void Execute() => await ExecuteAsync();

        public void Execute(object parameter) => Execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>
        /// The same default applies here: unless isSynced is true, a second call starts while the
        /// first is still awaited, unlike the library's default.
        /// </summary>
        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool isSynced = false) : base(isSynced)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => !IsBlocked && (_canExecute?.Invoke(parameter) ?? true);

        public bool CanExecute(object parameter) => CanExecute(ToParameter<T>(parameter));

        public Task ExecuteAsync(T parameter) => CanExecute(parameter) ? RunAsync(() => _execute(parameter)) : Task.CompletedTask;

        public async void Execute(T parameter) => await ExecuteAsync(parameter);

        public void Execute(object parameter) => Execute(ToParameter<T>(parameter));
    }
}
