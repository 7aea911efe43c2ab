/*
 * Describes one installation of an application, identified by id and hardware fingerprint, with
 * its validity period and version string.
 */
using System;
using Business.Converters;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class InstallationItem
    {
        public string Id { get; set; }

        [JsonProperty("hwfp_id")]
        public string HardwareFingerprintId { get; set; }

        /// <summary>
        /// Both dates arrive as text in the ddMMyyyy pattern, which is passed to the custom
        /// DateTimeConverter.
        /// </summary>
        [JsonProperty("starts_at"), JsonConverter(typeof(DateTimeConverter), "ddMMyyyy")]
        public DateTimeOffset? StartsAt { get; set; }

        [JsonProperty("ends_at"), JsonConverter(typeof(DateTimeConverter), "ddMMyyyy")]
        public DateTimeOffset? EndsAt { get; set; }

        [JsonProperty("version_string")]
        public string Version { get; set; }
    }
}
