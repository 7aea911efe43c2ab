/*
 * Exposes a change-notifying HasInternet flag and a Start method.
 */
using System;
using MvvmCross.ViewModels;

namespace MelneLin.Services.Interfaces
{
    public interface INetworkObserver : IMvxNotifyPropertyChanged
    {
        Boolean HasInternet { get; }
        void Start();
    }
}
