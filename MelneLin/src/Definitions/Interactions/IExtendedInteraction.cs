/*
 * Extends the MvvmCross interaction with separate success and failure events, each carrying a
 * BaseInteractionResult-derived value in MvxValueEventArgs, in addition to the inherited request.
 */
using MvvmCross.Base;
using MvvmCross.ViewModels;
using System;
using System.Reactive.Subjects;

namespace MelneLin.Definitions.Interactions
{
    public interface IExtendedInteraction<TResult> : IMvxInteraction<TResult> where TResult : BaseInteractionResult
    {
        event EventHandler<MvxValueEventArgs<TResult>> RequestedSuccess;

        event EventHandler<MvxValueEventArgs<TResult>> RequestedFailure;
    }
}
