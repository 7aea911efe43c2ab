/*
 * Holds an image as one packed ARGB int per pixel in a row-major array of Width times Height
 * entries, and every pixel starts as transparent. SetPixel writes into that array. GetBytes
 * expands the array to four bytes per pixel for code that needs raw bytes.
 */
namespace MelneLin.Graphics
{
    using System.Drawing;

    public class CustomBitmap
    {
        /// <summary>
        /// The defaults give 1488 by 540 pixels. Every entry is filled through SetPixel with the
        /// ARGB value of Color.Transparent.
        /// </summary>
        public CustomBitmap(int width = RAY_DEFAULT_WIDTH, int height = RAY_DEFAULT_HEIGHT)
        {
            this.Height = height;
            this.Width = width;
            this.Colors = new int[width * height];

            for (int x = 0; x != this.Width; x++)
            {
                for (int y = 0; y != this.Height; y++)
                {
                    this.SetPixel(x, y, Color.Transparent);
                }
            }
        }

        #region Public properties
        public int[] Colors { get; private set; }

        public int Height { get; }

        public int Width { get; }
        #endregion

        #region Public helpers
        public void SetPixel(int x, int y, Color color)
        {
            // The index is row-major. With Width 1488, pixel (10, 2) is at 2 * 1488 + 10 = 2986.
            // Only the array bounds are checked, so an x at or beyond Width writes into a later
            // row.
            int i = y * this.Width + x;
            this.Colors[i] = color.ToArgb();
        }

        public byte[] GetBytes()
        {
            // Each pixel becomes four bytes in A, R, G, B order, so the default 1488 by 540 image
            // yields 3,214,080 bytes.
            byte[] result = new byte[this.Colors.Length * 4];

            for (int i = 0; i < this.Colors.Length; i++)
            {
                Color color = Color.FromArgb(this.Colors[i]);

                int j = i * 4;
                result[j]   = color.A;
                result[j+1] = color.R;
                result[j+2] = color.G;
                result[j+3] = color.B;
            }

            return result;
        }

        public CustomBitmap Clone()
        {
            return new CustomBitmap(this.Width, this.Height)
            {
                Colors = this.Colors
            };
        }

        public const int RAY_DEFAULT_WIDTH = 1488;
        public const int RAY_DEFAULT_HEIGHT = 540;
        #endregion
    }
}
