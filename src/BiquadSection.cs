using System;

namespace Acoustics
{
	/// <summary>
	/// Implements a single second order low-pass bi-quadratic (biquad) filter stage.
	/// It is meant to be cascaded in a <see cref="BiquadChain"/>.
	/// </summary>
	public class BiquadSection
	{
		/// <summary>
		/// The input gain.
		/// </summary>
		protected double gain;

		/// <summary>
		/// The X values.
		/// </summary>
		protected FirFilter fir = new FirFilter(3);

		/// <summary>
		/// The Y values.
		/// </summary>
		protected IirFilter iir = new IirFilter(2);

		/// <summary>
		/// These are the filter's feed-forward coefficients.
		/// </summary>
		protected double[] firCoefficients = new double[3];

		/// <summary>
		/// These are the filter's second order feedback coefficients
		/// </summary>
		protected double[] iirCoefficients = new double[2];

		/// <summary>
		/// Initializes the biquad for use. Order 2.
		/// </summary>
		/// <param name="cutOffFreq">The cut-off frequency.</param>
		/// <param name="coeffNum">The coefficient number (stage) being built.</param>
		/// <param name="totalOrder">The overall order of the filter.</param>
		/// <param name="sampleRate">The sample rate.</param>
		public BiquadSection(double cutOffFreq,
		               double coeffNum,
		               double totalOrder,
		               double sampleRate)
		{
			// The cut-off is pre-warped for the bilinear transform. For example, 1000 Hz at 44100
			// Hz gives 88200 × tan(0.0712), which is about 6294.
			double c = 2 * sampleRate * Math.Tan((Math.PI * cutOffFreq) / sampleRate);
			// This is the damping term for this section's pole pair. For section 1 of 4 poles it
			// is -cos(5π/8), about 0.383.
			double d = -Math.Cos(Math.PI * (2 * coeffNum + totalOrder - 1) / (2 * totalOrder));

			firCoefficients[0] = c * c;
			firCoefficients[1] = 2 * c * c;
			firCoefficients[2] = c * c;

			double e = 4 * sampleRate * sampleRate + 4 * sampleRate * d * c + c * c;

			// Feedback terms are negated because IirFilter adds coefficient × history.
			iirCoefficients[0] = (2 * c * c - 8 * sampleRate * sampleRate) / -e;
			iirCoefficients[1] = (4 * sampleRate * sampleRate - 4 * sampleRate * d * c + c * c) / -e;

			// For the input
			gain = 1.0 / e;
		}

		/// <summary>
		/// Filter one value (one sample. One channel).
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <returns>Filtered output value.</returns>
		public double Process(double input)
		{
			// The input gain 1/e is applied before the feed-forward taps, which normalises the
			// denominator's leading term to 1.
			return iir.Filter(fir.Filter(gain * input, firCoefficients), this.iirCoefficients);
		}
	}
}
