using System;
using System.Linq;

namespace Acoustics
{
	/// <summary>
	/// Second-order filter with a selectable mode and resonance.
	/// </summary>
	internal class SecondOrderFilter
	{
		private readonly float damping;
		private readonly float cutoff;
		private readonly int sampleRate;
		private readonly FilterMode mode;
		private readonly float k;
		private readonly float b0;
		private readonly float b1;
		private readonly float b2;
		private readonly float a1;
		private readonly float a2;
		private float[] inputHistory = new float[2];
		private float[] outputHistory = new float[3];

		public enum FilterMode
		{
			LowPass,

			HighPass
		}

		/// <summary>
		/// Initialize a new instance of <see cref="SecondOrderFilter"/>.
		/// </summary>
		/// <param name="inCutoff">Filter frequency cut-off.</param>
		/// <param name="inputSampleRate">Sampling rate of the audio stream that will pass through.</param>
		/// <param name="filterFilterType">The mode of the filter.</param>
		/// <param name="paramResonance">Resonance, subtracted from the damping.</param>
		public SecondOrderFilter(float inCutoff, int inputSampleRate, FilterMode filterFilterType,
			float paramResonance)
		{
			// Resonance 0 gives a damping of about 1.424, just above √2. Larger resonance lowers
			// damping and raises the peak near the cut-off.
			damping = (float)(Math.Sqrt(2) - paramResonance + 0.01f);
			cutoff = inCutoff;
			sampleRate = inputSampleRate;
			mode = filterFilterType;

			if (mode == FilterMode.HighPass)
			{
				// For example, a 1000 Hz cut-off at 44100 Hz gives a k of about 0.0714.
				k = (float)Math.Tan(Math.PI * cutoff / sampleRate);
				b0 = 1.0f / (1.0f + damping * k + k * k);
				b1 = -2 * b0;
				b2 = b0;
				a1 = 2 * (k * k - 1) * b0;
				a2 = (1 - damping * k + k * k) * b0;
			}
			else if (mode == FilterMode.LowPass)
			{
				// Using the reciprocal lets the low-pass reuse the high-pass denominator form.
				k = 1.0f / (float)Math.Tan(Math.PI * cutoff / sampleRate);
				b0 = 1.0f / (1.0f + damping * k + k * k);
				b1 = 2 * b0;
				b2 = b0;
				a1 = 2 * (1 - k * k) * b0;
				a2 = (1 - damping * k + k * k) * b0;
			}
		}

		/// <summary>
		/// Filters.
		/// </summary>
		/// <param name="inputSample"></param>
		public void Process(float inputSample)
		{
			// Index 0 holds the newest value. Nothing is returned, so read Output after each call.
			float value = b0 * inputSample + b1 * inputHistory[0] + b2 * inputHistory[1] - a1 * outputHistory[0] - a2 * outputHistory[1];

			inputHistory[1] = inputHistory[0];
			inputHistory[0] = inputSample;

			outputHistory[2] = outputHistory[1];
			outputHistory[1] = outputHistory[0];
			outputHistory[0] = value;
		}

		/// <summary>
		/// Gets the last filtered sample.
		/// </summary>
		/// <value>Filtered sample.</value>
		public float Output
		{
			get { return outputHistory[0]; }
		}
	}
}
