/*
 * Scanner models, where only AlrinorRtc carries a Description, with the text Ray II.
 */
using System.ComponentModel;

namespace MelneLin.Definitions.Types
{
    public enum ScannerType
    {
        Ray,
        [Description("Ray II")]
        AlrinorRtc,
    }
}
