using System;

namespace Acoustics
{
	/// <summary>
	/// Implements a single second order high-pass bi-quadratic (biquad) filter stage.
	/// It is meant to be cascaded in a <see cref="BiquadChainAlt"/>.
	/// </summary>
	public class BiquadSectionAlt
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
		/// <param name="coeffNum">The coefficient number (segment or 'order') being built.</param>
		/// <param name="totalOrder">The overall order of the filter (required to calculate the cascading constants).</param>
		/// <param name="sampleRate">The sample rate in Hertz.</param>
		public BiquadSectionAlt(double cutOffFreq,
		              double coeffNum,
		              double totalOrder,
		              double sampleRate)
		{
			// This is the reciprocal of the pre-warped cut-off, so the high-pass formulas mirror
			// the low-pass ones.
			double c = 1.0 / (2 * sampleRate * Math.Tan((Math.PI * cutOffFreq) / sampleRate));
			double d = -Math.Cos(Math.PI * (2 * coeffNum + totalOrder - 1) / (2 * totalOrder));

			// The numerator 4fs²(1 − 2z⁻¹ + z⁻²) puts both zeros at DC.
			firCoefficients[0] = 4 * sampleRate * sampleRate;
			firCoefficients[1] = -8 * sampleRate * sampleRate;
			firCoefficients[2] = 4 * sampleRate * sampleRate;

			double e = 4 * sampleRate * sampleRate + 4 * sampleRate * d / c + 1 / (c * c);

			// Feedback terms are negated because IirFilter adds coefficient × history.
			iirCoefficients[0] = (2 / (c * c) - 8 * sampleRate * sampleRate) / -e;
			iirCoefficients[1] = (4 * sampleRate * sampleRate - 4 * sampleRate * d / c + 1 / (c * c)) / -e;

			// For the input
			gain = 1 / e;
		}

		public double Process(double input)
		{
			// The input gain 1/e is applied before the feed-forward taps, which normalises the
			// denominator's leading term to 1.
			return iir.Filter(fir.Filter(gain * input, firCoefficients), this.iirCoefficients);
		}
	}
}
