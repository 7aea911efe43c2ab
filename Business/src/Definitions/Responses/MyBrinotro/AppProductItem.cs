/*
 * Names the product of an application, with a separate display_name for showing it.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class AppProductItem
    {
        public string Name { get; set; }

        [JsonProperty("display_name")]
        public string DisplayName { get; set; }
    }
}
