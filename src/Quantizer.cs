using System;

namespace Acoustics
{
	/// <summary>
	/// Models a bit-crusher that can rewrite the sample bits.
	/// </summary>
	public class Quantizer
	{
		/// <summary>
		/// The type of quantization applied.
		/// </summary>
		private Level mode;

		/// <summary>
		/// Gets or sets the type of quantization in use.
		/// </summary>
		public Level Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		/// <summary>
		/// Nominal bit depth.
		/// </summary>
		private int bits = 16;

		/// <summary>
		/// Full scale 16-bit audio
		/// </summary>
		private float scale = 65536;

		/// <summary>
		/// The bit depth, kept between 1 and 16.
		/// </summary>
		public int Bits
		{
			get { return bits; }
			set
			{
				// scale is 2 to the power of bits, and the step size is 1 / scale. For example, 8
				// bits gives a scale of 256. The default of 65536 matches 16 bits.
				bits = BinaryUtil.Clamp(value, 1, 16);
				scale = 1 << bits;
			}
		}

		/// <summary>
		/// Defines the samples that will be eliminated.
		/// </summary>
		private int decimation = 1;

		/// <summary>
		/// Sample interval: only every n-th sample is kept when down-sampling.
		/// </summary>
		public int Decimation
		{
			get { return decimation; }
			set { decimation = value; }
		}

		/// <summary>
		/// Initialize an instance of <see cref="Quantizer"/>.
		/// </summary>
		public Quantizer()
		{
		}

		/// <summary>
		/// Quantize <paramref name="buffer"/>.
		/// </summary>
		/// <param name="buffer">The samples.</param>
		/// <returns>The audio frame quantized.</returns>
		public float[] Quantize(float[] buffer)
		{
			float[] output = new float[buffer.Length];

			Level type = Mode;
			switch (type)
			{
				case Level.Primary:
					// Round away from zero
					for (int n = 0; n < buffer.Length; n++)
					{
						if (buffer[n] > 0)
						{
							// Example at 2 bits (scale 4): 0.3 × 4 = 1.2, which rounds up to 2 and
							// gives 0.5. Zero takes the Floor path and stays 0.
							output[n] = (float)Math.Ceiling(buffer[n] * scale) / scale;
						}
						else
						{
							output[n] = (float)Math.Floor(buffer[n] * scale) / scale;
						}
					}
					break;
				case Level.Secondary:
					// Round toward zero
					for (int n = 0; n < buffer.Length; n++)
					{
						// Example at scale 4: −0.3 gives −1.2, which truncates to −1 and gives
						// −0.25.
						output[n] = (float)Math.Truncate(buffer[n] * scale) / scale;
					}
					break;
				// The buffer form restarts the counter, so every buffer keeps its first sample.
				// The per-sample form continues the count across calls. Decimation must be at
				// least 1, because modulo by zero throws. Decimation 3 keeps one sample, then
				// zeroes two.
				case Level.Tertiary:
					// Down-sample: keep every n-th sample and zero the rest
					counter = 0;
					for (int i = 0; i < buffer.Length; i++)
					{
						output[i] = counter == 0 ? buffer[i] : 0;
						counter = (counter + 1) % Decimation;
					}
					break;
			}

			return output;
		}

		/// <summary>
		/// Quantize <paramref name="sample"/>.
		/// </summary>
		/// <param name="sample">The sample.</param>
		/// <returns>The sample quantized.</returns>
		public float Quantize(float sample)
		{
			Level type = Mode;
			switch (type)
			{
				case Level.Primary:
					// Round away from zero
					if (sample > 0)
					{
						sample = (float)Math.Ceiling(sample * scale) / scale;
					}
					else
					{
						sample = (float)Math.Floor(sample * scale) / scale;
					}
					break;
				case Level.Secondary:
					// Round toward zero
					sample = (float)Math.Truncate(sample * scale) / scale;
					break;
				case Level.Tertiary:
					// Down-sample: keep every n-th sample and zero the rest
					var value = counter == 0 ? sample : 0;
					counter = (counter + 1) % Decimation;
					sample = value;
					break;
			}

			return sample;
		}

		/// <summary>
		/// Counts the samples for down-sampling.
		/// </summary>
		private int counter;
	}
}
