/*
 * Lists pixel formats with uint values: Undefined is 0 and each later member counts up by one, so
 * XyzF32 is 10.
 */
namespace SolbeRio.DllImports.Enums
{
    internal enum Rtc360_PixelFormat : uint
    {
        Undefined = 0,
        F32,
        F64,
        U8,
        U16,
        RgbaU8,
        RgbU8,
        RgbU16,
        RgbF32,
        U1,
        XyzF32
    }
}
