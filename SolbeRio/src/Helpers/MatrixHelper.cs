using System.Numerics;

namespace SolbeRio.Helpers
{
    /// <summary>
    /// Helper methods for handling Matrixy types
    /// </summary>
    public static class MatrixHelper
    {
        /// <summary>
        /// Converts float array to Matrix4x4 type
        /// </summary>
        /// <param name="array">float[16] array</param>
        /// <remarks>
        /// Please note that float[] is a row-orded array.
        /// </remarks>
        public static Matrix4x4 ToMatrix4x4(this float[] array) => new Matrix4x4(
            m11: array[0],
            m12: array[1],
            m13: array[2],
            m14: array[3],
            m21: array[4],
            m22: array[5],
            m23: array[6],
            m24: array[7],
            m31: array[8],
            m32: array[9],
            m33: array[10],
            m34: array[11],
            m41: array[12],
            m42: array[13],
            m43: array[14],
            m44: array[15]);
    }
}
