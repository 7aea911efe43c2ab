/*
 * Flattens a System.Numerics matrix into 16 floats, column by column.
 */
using System.Numerics;

namespace MelneLin.Helpers
{
    public static class MatrixHelpers
    {
        /// <summary>
        /// Each group of four is one column, so element Mrc lands at index (c - 1) * 4 + (r - 1).
        /// For example, M23 is at index 9.
        /// </summary>
        public static float[] ToColumnMajorArray(this Matrix4x4 matrix)
        {
            return new[]
            {
                matrix.M11, matrix.M21, matrix.M31, matrix.M41,
                matrix.M12, matrix.M22, matrix.M32, matrix.M42,
                matrix.M13, matrix.M23, matrix.M33, matrix.M43,
                matrix.M14, matrix.M24, matrix.M34, matrix.M44
            };
        }
    }
}
