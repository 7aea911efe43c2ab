/*
 * Holds a four-part version as unsigned integers, and ToString joins them with dots in declaration
 * order: major, release, build, revision.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_Version
    {
        public uint major;
        public uint release;
        public uint build;
        public uint revision;

        /// <summary>
        /// Dotted form, for example "2.1.0.1234".
        /// </summary>
        public override string ToString() => $"{major}.{release}.{build}.{revision}";
    }
}
