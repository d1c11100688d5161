namespace Acoustics
{
	/// <summary>
	/// DC-blocking filter working on 16-bit samples.
	/// </summary>
	internal static class NoiseShaper
	{
		/// <summary>
		/// Fixed-point one-pole high-pass filter.
		/// </summary>
		/// <param name="input">Input signal</param>
		public static float[] Shape(float[] input)
		{
			short[] inputArraySample = new short[input.Length];
			short[] filteredArraySample = new short[input.Length];


			long x;
			long y;
			long oldx;
			long pole;
			double k;


			int num_samples = input.Length;
			for (int i = 0; i < num_samples; i++)
			{
				inputArraySample[i] = (short)(BinaryUtil.Clamp(input[i], -1f, 1f) * short.MaxValue);
			}

			k = 0.9999;

			// In Q15 this is 32768 × 0.0001 = 3.2768, truncated to 3. The effective coefficient is
			// 1 − 3/32768.
			pole = (long)(32768.0 * (1.0 - k));

			x = 0L;
			oldx = 0L;
			y = 0L;

			for (int i = 0; i < num_samples; i++)
			{
				x -= oldx; // previous sample
				// Samples are scaled to Q15. The fraction bits left in x after y is taken carry
				// into the next sample instead of being dropped.
				oldx = ((long)inputArraySample[i]) << 15; // current sample
				x += oldx;
				x -= pole * y;
				y = x >> 15;
				filteredArraySample[i] = (short)y;
			}

			return BinaryUtil.ToFloats(filteredArraySample);
		}


	}
}
