/*
 * Declares a change-notifying scanner state machine that exposes its current RayScannerStateType
 * and an asynchronous, cancellable transition driven by a state context.
 */
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.States.Contexts;
using MvvmCross.ViewModels;

namespace MelneLin.States.Interfaces
{
    public interface IRayScannerStateMachine : IMvxNotifyPropertyChanged
    {
        RayScannerStateType CurrentState { get; }
        Task TransitToAsync(IRayScannerStateContext stateContext, CancellationToken token);
    }
}
