/*
 * Holds one scanner record: serial number, ray id, model, owning company email, lifecycle dates
 * and a certificate link.
 */
using System;
using Business.Definitions.Types.MyBrinotro;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class ScannerItemResponse
    {
        public int Id { get; set; }

        [JsonProperty("serial_number")]
        public string SerialNumber { get; set; }

        [JsonProperty("ray_id")]
        public string RayId { get; set; }

        /// <summary>
        /// This property is not nullable, so a missing scanner_model leaves the enum's default
        /// value.
        /// </summary>
        [JsonProperty("scanner_model")]
        public ScannerType ScannerType { get; set; }

        [JsonProperty("company_email")]
        public string CompanyEmail { get; set; }

        /// <summary>
        /// Unlike InstallationItem, the four dates here are nullable and have no custom converter,
        /// so they rely on the serializer's default date parsing.
        /// </summary>
        [JsonProperty("purchase_date")]
        public DateTimeOffset? PurchasedAt { get; set; }

        [JsonProperty("activated_at")]
        public DateTimeOffset? ActivatedAt { get; set; }

        [JsonProperty("last_rent_date")]
        public DateTimeOffset? LastRentedAt { get; set; }

        [JsonProperty("warranty_ends_date")]
        public DateTimeOffset? GuaranteeTill { get; set; }

        [JsonProperty("certificate_link")]
        public string CertificateLink { get; set; }
    }
}
