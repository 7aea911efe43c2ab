/*
 * Groups a delta pose as a 16-element affine matrix, two 9-element uncertainty matrices for
 * position and orientation, and a quality score.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_VisPose
    {
        public Rtc360_AffineMatrix deltaPose;

        public Rtc360_LinearMatrix positionUncertainty;

        public Rtc360_LinearMatrix orientationUncertainty;

        public double quality;
    }
}
