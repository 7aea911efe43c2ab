/*
 * Reseller certification levels, written to and read from JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Business.Definitions.Types.Brinotro3D
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CertificationType
    {
        Silver,
        Gold
    }
}
