/*
 * Serializes scanner state changes. Each request's context type is mapped to a target state, and
 * the matching strategy then runs under a one-slot semaphore. The state and context are updated
 * only after the strategy finishes, and CurrentState raises property-changed for bound views.
 * Connected and Reconnected contexts both map to Connected, so the repeat check also compares
 * context types. Failures inside the lock, including a repeat request, are logged and swallowed,
 * so the state stays unchanged and the caller sees no exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Types;
using MelneLin.States.Contexts;
using MelneLin.States.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.ViewModels;

namespace MelneLin.States
{
    /// <summary>
    /// RaySdk state machine.
    /// </summary>
    public class RayScannerStateMachine : MvxNotifyPropertyChanged, IRayScannerStateMachine
    {
        private readonly IRayScannerStateStrategy<RayScannerConnectedStateContext> _stateStrategyConnected;
        private readonly IRayScannerStateStrategy<RayScannerDisconnectedStateContext> _stateStrategyDisconnected;
        private readonly IRayScannerStateStrategy<RayScannerReconnectedStateContext> _stateStrategyReconnected;
        private readonly IRayScannerStateStrategy<RayScannerReconnectingStateContext> _stateStrategyReconnecting;
        private readonly ILogger<IRayScannerStateMachine> _logger;
        /// <summary>
        /// With one slot, only one transition runs at a time, and later callers wait in WaitAsync.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;
        private RayScannerStateType _state;
        private IRayScannerStateContext _stateContext;

        public RayScannerStateMachine(
            IRayScannerStateStrategy<RayScannerConnectedStateContext> stateStrategyConnected,
            IRayScannerStateStrategy<RayScannerDisconnectedStateContext> stateStrategyDisconnected,
            IRayScannerStateStrategy<RayScannerReconnectedStateContext> stateStrategyReconnected,
            IRayScannerStateStrategy<RayScannerReconnectingStateContext> stateStrategyReconnecting,
            ILogger<RayScannerStateMachine> logger)
        {
            _stateStrategyConnected = stateStrategyConnected;
            _stateStrategyDisconnected = stateStrategyDisconnected;
            _stateStrategyReconnected = stateStrategyReconnected;
            _stateStrategyReconnecting = stateStrategyReconnecting;
            _logger = logger;
            _semaphore = new SemaphoreSlim(1, 1);
            // The machine starts Disconnected with a matching context, so a first Disconnected
            // request is rejected as a repeat.
            _state = RayScannerStateType.Disconnected;
            _stateContext = new RayScannerDisconnectedStateContext();
        }

        /// <inheritdoc cref="IRayScannerStateMachine"/>
        public RayScannerStateType CurrentState
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        /// <inheritdoc/>
        public async Task TransitToAsync(IRayScannerStateContext stateContext, CancellationToken token)
        {
            // This mapping runs before the try block. An unknown or null context therefore throws
            // NotImplementedException to the caller instead of being logged.
            var state = stateContext switch
            {
                RayScannerConnectedStateContext _ => RayScannerStateType.Connected,
                RayScannerDisconnectedStateContext _ => RayScannerStateType.Disconnected,
                RayScannerReconnectedStateContext _ => RayScannerStateType.Connected,
                RayScannerReconnectingStateContext _ => RayScannerStateType.Reconnecting,
                _ => throw new NotImplementedException("State transit logic not implemented"),
            };

            // If the token is cancelled while waiting, OperationCanceledException reaches the
            // caller; no slot was taken, so nothing needs releasing.
            await _semaphore.WaitAsync(token);

            try
            {
                // While Connected after a connected context, a reconnected context passes because
                // the types differ, and its strategy runs. A second connected context is rejected.
                if (state == _state && _stateContext.GetType() == stateContext.GetType())
                {
                    throw new RayScannerStateMachineException($"Already in state {state}");
                }

                switch (stateContext)
                {
                    case RayScannerConnectedStateContext context:
                        await _stateStrategyConnected.TransitAsync(context);
                        break;
                    case RayScannerDisconnectedStateContext context:
                        await _stateStrategyDisconnected.TransitAsync(context);
                        break;
                    case RayScannerReconnectedStateContext context:
                        await _stateStrategyReconnected.TransitAsync(context);
                        break;
                    case RayScannerReconnectingStateContext context:
                        await _stateStrategyReconnecting.TransitAsync(context);
                        break;
                    default:
                        throw new NotImplementedException("State transit logic not implemented");
                }

                // These are set only after the strategy succeeds, so if the strategy throws, the
                // previous state and context stay.
                CurrentState = state;
                _stateContext = stateContext;
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Couldn't transit to state {state}");
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
