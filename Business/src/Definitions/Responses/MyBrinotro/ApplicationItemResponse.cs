/*
 * Holds one application entry with its installation counters, its product and the list of its
 * installations.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class ApplicationItemResponse
    {
        public int Id { get; set; }

        /// <summary>
        /// Each counter maps its own JSON key and stays nullable, and none of them is computed from
        /// Installations here.
        /// </summary>
        [JsonProperty("installations_allowed")]
        public int? AllowedInstallations { get; set; }

        [JsonProperty("installations_used")]
        public int? UsedInstallations { get; set; }

        [JsonProperty("installations_count")]
        public int? TotalInstallations { get; set; }

        public AppProductItem Product { get; set; }

        public IEnumerable<InstallationItem> Installations { get; set; }
    }
}
