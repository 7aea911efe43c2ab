/*
 * Holds a two-dimensional Cartesian vector as a pair of doubles.
 */
namespace SolbeRio.DllImports.Structs
{
    #region auxiliary
    internal struct Rtc360_CartesianVector2d
    {
        public double x;
        public double y;
    }
    #endregion
}
