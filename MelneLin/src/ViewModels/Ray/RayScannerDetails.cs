/*
 * Holds a scanner's serial number and dates. Only SerialNumber raises property-changed through
 * SetProperty. The four date properties are plain auto-properties, so bound views aren't notified
 * when they change.
 */
using MvvmCross.ViewModels;
using System;

namespace MelneLin.ViewModels.Ray
{
    public class RayScannerDetails : MvxNotifyPropertyChanged
    {
        private string _serialNumber;


        public DateTimeOffset? PurchasedAt { get; set; }

        public DateTimeOffset? ActivatedAt { get; set; }

        public DateTimeOffset? LastRentedAt { get; set; }

        public DateTimeOffset? GuaranteeTill { get; set; }
        
        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }
    }
}
