/*
 * Wraps another point cloud's coordinates and colors with a visibility flag that starts out true
 * and can be changed later.
 */
using SolbeRio.Definitions.Graphics;

namespace MelneLin.Android.Definitions.Models
{
    public class RtcRenderPointCloud : PointCloud
    {
        public RtcRenderPointCloud(PointCloud pointCloud)
            : base(pointCloud.Coordinates, pointCloud.Colors)
        {
            IsVisible = true;
        }

        public bool IsVisible { get; set; }
    }
}
