/*
 * Decodes compressed intensity rays and paints them as grayscale columns of a CustomBitmap,
 * filling the columns between two successive ray positions by linear blending. UpdateBitmap sends
 * each ray to a front or back state by its position. Each state has its own current and last
 * positions and its own pair of buffers, so the two sides interpolate independently of each other.
 */
using System;
using System.Drawing;

namespace MelneLin.Graphics
{
	public class RayBitmapInterpolator
	{
		private readonly int _sizeY;
		private readonly int _frontSize;
		private readonly CustomBitmap _bitmap;
		private readonly short[] _bufferFront1;
		private readonly short[] _bufferFront2;
		private readonly short[] _bufferBack1;
		private readonly short[] _bufferBack2;
		private readonly short[] _tempBuffer;
		private const float GAMMA_COEFFICIENT = 1.0f / 2.2f;
		
		private double _lastFront;
		private double _lastBack;
		private double _currentFront;
		private double _currentBack;

		/// <summary>
		/// Initialize new instance of ray bitmap interpolator.
		/// </summary>
		/// <param name="sizeY">Scan interleaving.</param>
		/// <param name="frontSize">Width of front side.</param>
		/// <param name="bitmap">Field where saved current image.</param>
		public RayBitmapInterpolator(int sizeY, int frontSize, CustomBitmap bitmap)
		{
			_sizeY = sizeY;
			_frontSize = frontSize;
			_bitmap = bitmap;

			// -1 means no ray seen yet, so the first ray always takes the shifting branch of
			// Interpolate; last then becomes -1, and nothing is drawn until a second column
			// arrives.
			_currentFront = _currentBack = -1;

			_bufferFront1 = new short[sizeY];
			_bufferFront2 = new short[sizeY];
			_bufferBack1 = new short[sizeY];
			_bufferBack2 = new short[sizeY];
			_tempBuffer = new short[sizeY];
		}

		/// <summary>
		/// Updates current bitmap.
		/// </summary>
		public void UpdateBitmap(double[] indexes, byte[][] rawDatas)
		{
			for (var i = 0; i < indexes.Length; i ++)
			{
				var index = indexes[i];
				var ray = Uncompress(rawDatas[i]);
				if(index < _frontSize)
					Interpolate(index, ray, ref _currentFront, ref _lastFront, _bufferFront1, _bufferFront2);
				else
					Interpolate(index, ray, ref _currentBack, ref _lastBack, _bufferBack1, _bufferBack2);
			}
		}

		private short[] Uncompress(byte[] buf)
		{
			// The buffer starts with a two-byte little-endian sample count. Each sample then has
			// one byte: below 128 it is a 7-bit signed delta added to the running intensity (0x7F
			// gives -1); otherwise it is an absolute value that takes its low nibble from a shared
			// byte.
			var length = buf[0] + (buf[1] << 8);
			var data = new short[length];
			var offset = 2;
			var lowDeviation = -1;
			var intensity = 0;

			for (var i = 0; i < length; ++i)
			{
				int shift = buf[offset++];
				if (shift < 128)
				{
					// low byte deviation
					shift |= -(shift & 0x40); // sign extension
					intensity += shift;
				}
				else
				{
					// low quad deviation
					shift = (shift - 128) << 4; // sign extension and low byte extra zero
					// Absolute samples pair up on one extra byte: the first uses its low nibble
					// and remembers where it is, and the next uses its high nibble and clears the
					// marker.
					if (lowDeviation < 0)
					{
						lowDeviation = offset;
						shift += buf[offset++] & 0x0F;
					}
					else
					{
						shift += (buf[lowDeviation] >> 4) & 0x0F;
						lowDeviation = -1;
					}
					intensity = shift;
				}

				intensity &= 0x07FF; // converting to unsigned

				// Values from 512 up expand as mantissa and exponent: 600 gives (88+256)<<1 = 688,
				// and the maximum 2047 gives 511<<6 = 32704, which still fits in a short.
				var intens = intensity < 512 ? intensity : ((intensity & 0xff) + 256) << ((intensity >> 8) - 1);
				data[i] = (short)intens;
			}

			return data;
		}

		private void Interpolate(double x, short[] ray, ref double current, ref double last, 
			short[] buffer1, short[] buffer2)
		{
			var intCurr = (int)Math.Floor(x);

			// Copy last data
			if (current > -1 && intCurr == (int)Math.Floor(current))
			{
				for (var i = 0; i < _sizeY; ++i)
				{
					if(ray[i] != 0)
						buffer2[i] = ray[i];
				}
			}
			else
			{
				Array.Copy(buffer2, buffer1, _sizeY);
				Array.Copy(ray, buffer2, _sizeY);

				last = current;
				current = x;
			}

			// Interpolation
			if (last > -1)
			{
				var iStart = (int)Math.Floor(last);

				// SpeedUp
				if (iStart - intCurr > 4)
					return;

				// Runs only when last lies in a higher column. For last 10.4 and current 7.2 it
				// fills columns 10, 9 and 8, with lambda 0.875 at column 10, weighting buffer1.
				for (var i = iStart; i > intCurr; --i)
				{
					var lambda = (i - current) / (last - current);

					// A pixel is drawn only where both rays have nonzero data; -1 marks the rest
					// to be skipped.
					for (var k = 0; k < _sizeY; ++k)
						if (buffer2[k] != 0 && buffer1[k] != 0)
							_tempBuffer[k] = (short)Math.Round(buffer1[k] * lambda + buffer2[k] * (1 - lambda));
						else
							_tempBuffer[k] = -1;

					for (var j = 0; j != _tempBuffer.Length; j++)
					{
						var pixel = _tempBuffer[j];

						var height = _tempBuffer.Length - j - 1;
						if (pixel >= 0)
						{
							var value = (byte)(Math.Pow(Math.Min(pixel / 20000.0, 1.0), GAMMA_COEFFICIENT) * 255);
							var color = Color.FromArgb(value, value, value);
							_bitmap.SetPixel(i, height, color);
						}
					}
				}
			}
		}
	}
}
