/*
 * Event data carrying the view model that was destroyed, set once at construction.
 */
using System;
using MvvmCross.ViewModels;

namespace MelneLin.Definitions.EventArguments
{
    public class ViewModelDestroyedEventArgs : EventArgs
    {
        public ViewModelDestroyedEventArgs(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; }
    }
}
