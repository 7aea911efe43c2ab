/*
 * Data types for scan collections: a renamable scan with a string id, a byte-array id and a name,
 * raw thumbnail dimensions and bytes, and a group holding a sequence of scans.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MelneLin.Definitions.Models;

namespace MelneLin.ViewModels.Alrinor
{
    public class ScanItem: BaseScanCollectionItem, IRenamableItem
    {
		public string Id { get; set; }

        public byte[] InternalUuid { get; set; }

		private string _name;
		public string Name
		{
			get => _name;
			// Name is the only member here set through SetProperty; Id and InternalUuid are plain
			// properties.
			set => SetProperty(ref _name, value);
		}
    }



    public class ThumbItem
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] Data { get; set; }
    }

    public class VisScansGroupItem : BaseScanCollectionItem
    {
        public IEnumerable<ScanItem> Scans { get; set; }
    }
}
