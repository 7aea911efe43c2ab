/*
 * Turns scanner details, push notification types and byte counts into display text, taking every
 * label from the injected localized text provider. The scanner method builds title/value rows only
 * for fields that are set, and formats dates with the invariant culture so the month abbreviation
 * does not follow the device language. The size method picks the largest binary unit the count
 * reaches and prints one decimal place. The text provider is the only state, set once in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Localization;
using Business.Definitions.Responses.MyBrinotro;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Common;

namespace MelneLin.Services
{
    public class HumanizerService : IHumanizerService
    {
        private readonly IMvxTextProvider _textProvider;

        /// <summary>
        /// Units are binary, each 1024 times the previous one, so GB_UNIT is 1073741824 bytes.
        /// </summary>
        private const long KB_UNIT = 1024;
        private const long MB_UNIT = KB_UNIT * 1024;
        private const long GB_UNIT = MB_UNIT * 1024;

        public HumanizerService(IMvxTextProvider textProvider)
        {
            _textProvider = textProvider;
        }

        /// <summary>
        /// Rows come out in a fixed order: serial number, purchase, activation, guarantee, last
        /// rent. An empty serial or an unset date drops its row instead of showing a blank, so an
        /// item with nothing set yields an empty list. scannerItem is read directly and must not be
        /// null.
        /// </summary>
        public IEnumerable<SimpleInfoItem> GatherScannerInfo(ScannerItemResponse scannerItem)
        {
            var collection = new List<SimpleInfoItem>();

            if (!string.IsNullOrEmpty(scannerItem.SerialNumber))
            {
                collection.Add(new SimpleInfoItem
                {
                    Title = _textProvider.GetText("RayInfoTitles.SerialNumber"),
                    Value = scannerItem.SerialNumber
                });
            }

            if (scannerItem.PurchasedAt.HasValue)
            {
                // Dates use the "d MMM yyyy" pattern, which gives a day without a leading zero, an
                // English month abbreviation and a four-digit year.
                collection.Add(new SimpleInfoItem
                {
                    Title = _textProvider.GetText("RayInfoTitles.PurchaseDate"),
                    Value = scannerItem.PurchasedAt.Value.ToString("d MMM yyyy", CultureInfo.InvariantCulture)
                });
            }

            if (scannerItem.ActivatedAt.HasValue)
            {
                collection.Add(new SimpleInfoItem
                {
                    Title = _textProvider.GetText("RayInfoTitles.ActivationDate"),
                    Value = scannerItem.ActivatedAt.Value.ToString("d MMM yyyy", CultureInfo.InvariantCulture)
                });
            }

            if (scannerItem.GuaranteeTill.HasValue)
            {
                // The guarantee value starts with the localized "till" text in lower case,
                // followed by a space and the date.
                collection.Add(new SimpleInfoItem
                {
                    Title = _textProvider.GetText("RayInfoTitles.GuaranteeDate"),
                    Value = $"{_textProvider.GetText("Common.Till").ToLower()} {scannerItem.GuaranteeTill.Value.ToString("d MMM yyyy", CultureInfo.InvariantCulture)}"
                });
            }

            if (scannerItem.LastRentedAt.HasValue)
            {
                collection.Add(new SimpleInfoItem
                {
                    Title = _textProvider.GetText("RayInfoTitles.LastRentDate"),
                    Value = scannerItem.LastRentedAt.Value.ToString("d MMM yyyy", CultureInfo.InvariantCulture)
                });
            }

            return collection;
        }

        /// <summary>
        /// Only the new-comment type has a title. Any other value returns default, which is null
        /// for string, so callers must handle null.
        /// </summary>
        public string GetPushNotificationTitle(PushNotificationType type)
        {
            switch (type)
            {
                case PushNotificationType.ZendeskTicketNewComment:
                    return _textProvider.GetText("PushNotification.ZendeskTicketNewComment.Title");

                default:
                    return default;
            }
        }

        /// <summary>
        /// For example, 1023 gives "1023" with the byte label and no decimals. 1536 is at least
        /// KB_UNIT but below MB_UNIT, so 1536 / 1024 = 1.5 prints "1.5" with the Kb label. Counts
        /// beyond the gigabyte range stay in Gb, so 5 TiB shows as "5120.0".
        /// </summary>
        public string GetSizeString(ulong bytes)
        {
            float size;

            string label;

            if (bytes < KB_UNIT)
            {
                label = $"{bytes} {_textProvider.GetText("Common.Units.B")}";
            }
            else if (bytes < MB_UNIT)
            {
                // The cast to float comes before the division, so the fraction survives instead of
                // being cut off by integer division.
                size = (float) bytes / KB_UNIT;
                
                label = $"{size.ToString("F1", CultureInfo.InvariantCulture)} {_textProvider.GetText("Common.Units.Kb")}";
            }
            else if (bytes < GB_UNIT)
            {
                size = (float) bytes / MB_UNIT;
                
                label = $"{size.ToString("F1", CultureInfo.InvariantCulture)} {_textProvider.GetText("Common.Units.Mb")}";
            }
            else
            {
                size = (float) bytes / GB_UNIT;
                
                label = $"{size.ToString("F1", CultureInfo.InvariantCulture)} {_textProvider.GetText("Common.Units.Gb")}";
            }

            return label;
        }
    }
}
