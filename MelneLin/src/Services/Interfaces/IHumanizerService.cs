/*
 * Turns data into display form: a scanner response into SimpleInfoItem entries, a push
 * notification type into a title, and a byte count into a size string.
 */
using System.Collections.Generic;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Common;
using Business.Definitions.Responses.MyBrinotro;

namespace MelneLin.Services.Interfaces
{
    public interface IHumanizerService
    {
        IEnumerable<SimpleInfoItem> GatherScannerInfo(ScannerItemResponse scannerItem);
        string GetPushNotificationTitle(PushNotificationType type);
        string GetSizeString(ulong bytes);
    }
}
