/*
 * Scanner models, written to JSON by member name. The Description attributes hold display names
 * for any code that reads them.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Business.Definitions.Types.MyBrinotro
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScannerType
    {
        /// <summary>
        /// Starting at 1 makes each later member count up: Mh is 2 and Ray2 is 17. Zero, the enum's
        /// default, names no member, and inserting a member shifts the number of every member after
        /// it.
        /// </summary>
        [Description("MHT")]
        Mht = 1,

        [Description("MH")]
        Mh,

        /// <summary>
        /// A member without a Description has no display text of its own.
        /// </summary>
        M,

        S,

        L,

        Eva,

        [Description("Eva lite")]
        EvaLite,

        [Description("SP")]
        Sp,

        Spider,

        L2,

        [Description("Space spider")]
        SpaceSpider,

        Leo,

        Ray,

        Micro,

        [Description("Brinotro Metrology Entry Kit hardware")]
        BrinotroMetrologyEntryKit,

        [Description("Brinotro Metrology Pro Kit hardware")]
        BrinotroMetrologyProKit,

        [Description("Ray II")]
        Ray2,

        [Description("Micro II")]
        Micro2,

        Point,

        [Description("Spider II")]
        Spider2,

        [Description("Ray II bundle")]
        AlrinorRtcBundle,

        Mephisto,

        [Description("Mephisto bundle")]
        MephistoBundle,

        [Description("Mephisto II")]
        Mephisto2,

        [Description("Ray support bundle")]
        RaySupportBundle,

        [Description("Ray turntable")]
        RayTurntable,

        [Description("Spider station")]
        SpiderStation,

        [Description("Micro II Color")]
        Micro2Color,

        [Description("Micro II Color Black")]
        Micro2ColorBlack,

        Lunaa,
    }
}
