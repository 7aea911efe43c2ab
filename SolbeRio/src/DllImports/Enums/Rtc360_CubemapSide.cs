namespace SolbeRio.DllImports.Enums
{
    /// <summary>
    /// The six cube sides, numbered 0 to 5.
    /// </summary>
    internal enum Rtc360_CubemapSide
    {
        Rtc360_CubemapSide_PosX,
        Rtc360_CubemapSide_NegX,
        Rtc360_CubemapSide_PosY,
        Rtc360_CubemapSide_NegY,
        Rtc360_CubemapSide_PosZ,
        Rtc360_CubemapSide_NegZ
    }
}
