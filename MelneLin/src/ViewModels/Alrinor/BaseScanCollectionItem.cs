/*
 * Base for scan list items: thumbnail, creation time, byte size and preformatted date-and-size
 * text, all plain properties.
 */
using System;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Alrinor
{
    public abstract class BaseScanCollectionItem : MvxNotifyPropertyChanged
    {
        public ThumbItem Thumb { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public long Size { get; set; }
        public string DateAndSizeStr { get; set; }
    }
}
