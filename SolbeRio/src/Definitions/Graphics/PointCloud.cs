using System.Numerics;

namespace SolbeRio.Definitions.Graphics
{
    /// <summary>
    /// Points as x, y, z triples with one r, g, b triple (0..1) each, placed in the scene by
    /// Transformation (identity until set).
    /// </summary>
    public class PointCloud
    {
        public PointCloud(float[] coordinates, float[] colors)
        {
            Coordinates = coordinates;
            Colors = colors;
        }

        public float[] Coordinates { get; }
        public float[] Colors { get; }
        public Matrix4x4 Transformation { get; set; } = Matrix4x4.Identity;
    }
}
