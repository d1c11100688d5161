namespace Acoustics
{
	/// <summary>
	/// Represents a IIR filter delay line.
	/// This is what when applying the coefficients form a filter effectively does the filtering.
	/// </summary>
	public class IirFilter
	{
		protected double[] delayLine;

		/// <summary>
		/// Initializes an instance of <see cref="IirFilter"/>.
		/// </summary>
		/// <param name="order"></param>
		public IirFilter(int order)
		{
			delayLine = new double[order];
		}

		/// <summary>
		/// Filters values using the memorized values and the coefficients given.
		/// </summary>
		/// <param name="input">The input sample.</param>
		/// <param name="coefficients">The filter coefficients</param>
		/// <returns>The filtered sample.</returns>
		public double Filter(double input, double[] coefficients)
		{
			double newInValue = input;

			// get the old delay line back
			for (int cnt0 = 0; cnt0 < coefficients.Length; cnt0++)
			{
				// Feedback is summed from the old history before the shift below. Callers
				// therefore pass feedback coefficients already negated.
				newInValue += coefficients[cnt0] * delayLine[cnt0];
			}

			// save state of delay line for this sample
			for (int cnt1 = coefficients.Length - 1; cnt1 >= 0; cnt1--)
			{
				// The shift runs from the end down, so no stored value is overwritten before it
				// moves.
				if (cnt1 > 0)
				{
					delayLine[cnt1] = delayLine[cnt1 - 1];
				}
				else
				{
					// If not, this is the first. 
					delayLine[cnt1] = newInValue;
				}
			}

			return newInValue;
		}
	}
}
