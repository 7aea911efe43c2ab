using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelneLin.Definitions
{
    /// <summary>
    /// An action run by PageViewModel.PerformAsync, with the handlers of the exceptions it may
    /// throw (keyed by the exact exception type), whether a failure is shown to the user and the
    /// message shown for an unexpected one.
    /// </summary>
    public class ViewModelHandledAction
    {
        private ViewModelHandledAction(
            Func<Task> action,
            IReadOnlyDictionary<Type, Func<Exception, Task>> exceptionHandlers,
            bool isWithInteraction,
            string commonErrorMessage)
        {
            Action = action;
            ExceptionHandlers = exceptionHandlers;
            IsWithInteraction = isWithInteraction;
            CommonErrorMessage = commonErrorMessage;
        }

        public Func<Task> Action { get; }

        public IReadOnlyDictionary<Type, Func<Exception, Task>> ExceptionHandlers { get; }

        public bool IsWithInteraction { get; }

        public string CommonErrorMessage { get; }

        /// <summary>
        /// Collects the parts of a handled action; a later handler for the same exception type
        /// replaces the earlier one.
        /// </summary>
        public class Builder
        {
            private readonly Dictionary<Type, Func<Exception, Task>> _exceptionHandlers =
                new Dictionary<Type, Func<Exception, Task>>();

            private Func<Task> _action = () => Task.CompletedTask;
            private bool _isWithInteraction;
            private string _commonErrorMessage;

            public Builder SetAction(Func<Task> action)
            {
                _action = action;
                return this;
            }

            public Builder SetIsWithInteraction(bool isWithInteraction)
            {
                _isWithInteraction = isWithInteraction;
                return this;
            }

            public Builder SetCommonErrorMessage(string commonErrorMessage)
            {
                _commonErrorMessage = commonErrorMessage;
                return this;
            }

            public Builder WithExceptionHandle<TException>(Func<TException, Task> handler)
                where TException : Exception
            {
                _exceptionHandlers[typeof(TException)] = ex => handler((TException)ex);
                return this;
            }

            /// <summary>
            /// Handles any exception the other handlers don't take (keyed on Exception).
            /// </summary>
            public Builder WithExceptionHandle(Func<Exception, Task> handler)
            {
                _exceptionHandlers[typeof(Exception)] = handler;
                return this;
            }

            public ViewModelHandledAction Build()
            {
                return new ViewModelHandledAction(
                    _action,
                    new Dictionary<Type, Func<Exception, Task>>(_exceptionHandlers),
                    _isWithInteraction,
                    _commonErrorMessage);
            }
        }
    }
}
