/*
 * Three resolution levels, Low 0, Medium 1 and High 2, so they compare numerically.
 */
namespace MelneLin.Definitions.Types
{
    public enum RtcResolutionType
    {
        Low,
        Medium,
        High,
    }
}
