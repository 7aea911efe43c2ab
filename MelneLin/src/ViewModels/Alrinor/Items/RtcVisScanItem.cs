/*
 * Pairs a scan list item with its point cloud and a selection flag that is reported through
 * SetProperty.
 */
using SolbeRio.Definitions.Graphics;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Alrinor.Items
{
    public class RtcVisScanItem : MvxNotifyPropertyChanged
    {
		private bool _isSelected;

		public RtcVisScanItem(ScanItem scanItem, PointCloud pointCloud)
		{
			ScanItem = scanItem;
			PointCloud = pointCloud;
			// New items start selected; the field is set directly, so no notification is raised
			// during construction.
			_isSelected = true;
		}

		public bool IsSelected
		{
			get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public ScanItem ScanItem { get; }

        public PointCloud PointCloud { get; }
    }
}
