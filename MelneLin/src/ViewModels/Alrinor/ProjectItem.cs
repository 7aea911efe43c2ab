/*
 * A project entry in a list, holding an id, raw UUID bytes, a thumbnail, its scans, a creation
 * time and display text. Name is the only property that raises change notifications, so a rename
 * shows in bound views.
 */
using System;
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Alrinor
{
    public class ProjectItem : MvxNotifyPropertyChanged, IRenamableItem
    {
        private string _name;

        public string Id { get; set; }

        public byte[] InternalUuid { get; set; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public ThumbItem Thumb { get; set; }

        public IEnumerable<ScanItem> Scans { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public string DateAndSizeStr { get; set; }
    }
}
