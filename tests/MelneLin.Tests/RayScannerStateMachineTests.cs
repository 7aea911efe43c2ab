/*
 * Tests the Ray scanner state machine with a stub strategy for each state context. Each stub
 * records its context type name when a transition runs, and the connect stub can be made to throw.
 * The list of records and the failure flag live on the test instance, which every stub reaches
 * through its owner. The recorded order therefore shows exactly which transitions ran their
 * strategy.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.States;
using MelneLin.States.Contexts;
using MelneLin.States.Interfaces;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace MelneLin.Tests
{
    public class RayScannerStateMachineTests
    {
        private readonly List<string> _transits = new List<string>();
        private bool _failConnect;

        /// <summary>
        /// The stub is generic over the context, so one class serves all four states, and
        /// typeof(T).Name is the name that gets recorded.
        /// </summary>
        private sealed class Strategy<T> : IRayScannerStateStrategy<T> where T : IRayScannerStateContext
        {
            private readonly RayScannerStateMachineTests _owner;

            public Strategy(RayScannerStateMachineTests owner) => _owner = owner;

            public Task TransitAsync(T state)
            {
                // It throws before recording anything, so a failed connect leaves no entry in the
                // list.
                if (state is RayScannerConnectedStateContext && _owner._failConnect)
                    throw new InvalidOperationException("scanner unreachable");

                _owner._transits.Add(typeof(T).Name);
                return Task.CompletedTask;
            }
        }

        private RayScannerStateMachine NewMachine() => new RayScannerStateMachine(
            new Strategy<RayScannerConnectedStateContext>(this),
            new Strategy<RayScannerDisconnectedStateContext>(this),
            new Strategy<RayScannerReconnectedStateContext>(this),
            new Strategy<RayScannerReconnectingStateContext>(this),
            NullLogger<RayScannerStateMachine>.Instance);

        [Fact]
        public async Task TransitionsRunTheirStrategyOnceAndRepeatsAreIgnored()
        {
            var machine = NewMachine();

            // Starts disconnected: a first disconnect is a repeat.
            await machine.TransitToAsync(new RayScannerDisconnectedStateContext(), CancellationToken.None);
            await machine.TransitToAsync(new RayScannerConnectedStateContext("BrinotroRay-1234567", "1234567"), CancellationToken.None);
            // This second identical connect is a repeat and must not run the strategy again.
            await machine.TransitToAsync(new RayScannerConnectedStateContext("BrinotroRay-1234567", "1234567"), CancellationToken.None);
            await machine.TransitToAsync(new RayScannerReconnectingStateContext(), CancellationToken.None);
            Assert.Equal(RayScannerStateType.Reconnecting, machine.CurrentState);

            // Reconnected shows as Connected, and a plain connect after it still runs.
            await machine.TransitToAsync(new RayScannerReconnectedStateContext(), CancellationToken.None);
            Assert.Equal(RayScannerStateType.Connected, machine.CurrentState);
            // This connect still runs its strategy even though CurrentState already reads
            // Connected, so whether a transition counts as a repeat follows the kind of context
            // rather than the reported state.
            await machine.TransitToAsync(new RayScannerConnectedStateContext("BrinotroRay-1234567", "1234567"), CancellationToken.None);

            // The initial disconnect and the repeated connect are absent from this list.
            Assert.Equal(new[]
            {
                nameof(RayScannerConnectedStateContext),
                nameof(RayScannerReconnectingStateContext),
                nameof(RayScannerReconnectedStateContext),
                nameof(RayScannerConnectedStateContext)
            }, _transits);
        }

        [Fact]
        public async Task FailedStrategyKeepsTheOldState()
        {
            var machine = NewMachine();
            _failConnect = true;

            // The strategy throws, yet this await must complete for the test to pass, so the
            // machine does not let the failure escape.
            await machine.TransitToAsync(new RayScannerConnectedStateContext("BrinotroRay-1234567", "1234567"), CancellationToken.None);

            // The machine is still Disconnected, because the state only changes once its strategy
            // succeeds.
            Assert.Equal(RayScannerStateType.Disconnected, machine.CurrentState);
        }
    }
}
