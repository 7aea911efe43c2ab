/*
 * Wraps one Zendesk attachment for a list and exposes download progress and a downloading flag
 * with change notification for binding, plus a tap command set from outside that receives this
 * item.
 */
using Business.Definitions.Responses.Zendesk;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Support
{
	public class AttachmentItemViewModel : MvxNotifyPropertyChanged
	{
		private int _downloadProgress;
		private bool _isDownloading;

		public AttachmentItemViewModel(ZendeskAttachment item)
		{
			Item = item;
		}

		public IMvxAsyncCommand<AttachmentItemViewModel> AttachmentTapCommand { get; set; }

		public ZendeskAttachment Item { get; }

		public int DownloadProgress
		{
			get => _downloadProgress;
			set => SetProperty(ref _downloadProgress, value);
		}

		public bool IsDownloading
		{
			get => _isDownloading;
			set => SetProperty(ref _isDownloading, value);
		}
	}
}
