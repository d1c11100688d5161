namespace Acoustics
{
	/// <summary>
	/// Represents a FIR filter's delay line. This is what when applying the coefficients form a filter effectively does the filtering.
	/// </summary>
	public class FirFilter
	{
		/// <summary>
		/// The array of memorized values.
		/// </summary>
		protected double[] delayLine;

		/// <summary>
		/// Initializes an instance of <see cref="FirFilter"/>.
		/// </summary>
		/// <param name="order"></param>
		public FirFilter(int order)
		{
			delayLine = new double[order];
		}

		/// <summary>
		/// Filters values using the memorized values and the coefficients given.
		/// </summary>
		/// <param name="input">The input sample.</param>
		/// <param name="coefficients"></param>
		/// <returns>The filtered sample.</returns>
		public double Filter(double input, double[] coefficients)
		{
			// The loop runs from the last tap down. Shifting upward would copy the input into
			// every tap. coefficients must not be longer than the delay line.
			double output = 0.0;

			// For every value in the delay line, starting at the end, and keep advancing until first.
			for (int order = coefficients.Length - 1; order >= 0; order--)
			{
				// if we have a previous register, take over its value.
				if (order > 0)
				{
					// Each tap takes the older value before it is multiplied, so tap k holds the
					// input from k samples ago.
					delayLine[order] = delayLine[order - 1];
				}
				else
				{
					// If not, this is the first. 
					delayLine[order] = input;
				}

				// Now that we have advanced the shift register, we can multiply and accumulate.
				output += coefficients[order] * delayLine[order];
			}

			return output;
		}
	}
}
