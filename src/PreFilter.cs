using System;

namespace Acoustics
{
	/// <summary>
	/// First-order stage that <see cref="EqualizerChain"/> puts before its biquads for odd orders.
	/// Low-pass types get a first-order low-pass, high-pass types a first-order high-pass, and the
	/// other types pass values through.
	/// </summary>
	internal class PreFilter
	{
		/// <summary>
		/// The members of <see cref="BiquadFilter.BandType"/>, in the same order.
		/// </summary>
		public enum BandType
		{
			LowPass,
			LowPassInverted,
			HighPass,
			HighPassInverted,
			PeakBoost,
			PeakCut,
			LowShelf,
			HighShelf,
			FirstOrderLowPass
		}

		private readonly double b0;
		private readonly double b1;
		private readonly double a1;
		private double x1;
		private double y1;

		/// <summary>
		/// Creates the stage for the type at the normalized frequency (below 0.5).
		/// </summary>
		public PreFilter(BandType type, double normalizedFreq)
		{
			double k = Math.Tan(Math.PI * normalizedFreq);
			double norm;
			switch (type)
			{
				// The types whose biquads low-pass: BiquadFilter's first-order low-pass terms.
				case BandType.LowPass:
				case BandType.HighShelf:
					norm = 1.0 / (1.0 / k + 1.0);
					b0 = b1 = norm;
					a1 = (1.0 - 1.0 / k) * norm;
					break;
				// The types whose biquads high-pass: BiquadFilter's first-order high-pass terms.
				case BandType.LowPassInverted:
				case BandType.FirstOrderLowPass:
					norm = 1.0 / (k + 1.0);
					b0 = norm;
					b1 = -norm;
					a1 = (k - 1.0) * norm;
					break;
				default:
					b0 = 1.0;
					break;
			}
		}

		/// <summary>
		/// Filters one value.
		/// </summary>
		public double Process(double input)
		{
			double output = b0 * input + b1 * x1 - a1 * y1;
			x1 = input;
			y1 = output;
			return output;
		}

		/// <summary>
		/// Clears the stage's state.
		/// </summary>
		public void ResetState()
		{
			x1 = y1 = 0.0;
		}
	}
}
