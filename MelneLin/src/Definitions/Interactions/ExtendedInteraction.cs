/*
 * Interaction that, on each Raise, first notifies general listeners and then either the success or
 * the failure listeners, chosen by the request's IsSuccess flag.
 */
using System;
using MvvmCross.ViewModels;
using MvvmCross.Base;

namespace MelneLin.Definitions.Interactions
{
    public class ExtendedInteraction<TResult> : MvxInteraction<TResult>, IExtendedInteraction<TResult>
        where TResult : BaseInteractionResult
    {
        public event EventHandler<MvxValueEventArgs<TResult>> RequestedSuccess;
        public event EventHandler<MvxValueEventArgs<TResult>> RequestedFailure;
        /// <summary>
        /// Hides the base event, so listeners attached through an MvxInteraction&lt;TResult&gt;
        /// reference are not reached by this Raise.
        /// </summary>
        public new event EventHandler<MvxValueEventArgs<TResult>> Requested;

        public new void Raise(TResult request)
        {
            Requested?.Raise(this, request);

            if (request.IsSuccess)
            {
                RequestedSuccess?.Raise(this, request);
            }
            else
            {
                RequestedFailure?.Raise(this, request);
            }
        }
    }
}
