using System;

namespace Acoustics
{
	/// <summary>
	/// Higher order filter built from cascaded <see cref="BiquadFilter"/> stages and,
	/// for odd orders, a leading <see cref="PreFilter"/>.
	/// </summary>
	internal class EqualizerChain
	{
		private readonly BiquadFilter[] stages;


		private readonly PreFilter preFilter;
		private readonly int order;

		/// <summary>
		/// Creates a new instance of <see cref="EqualizerChain"/>.
		/// </summary>
		/// <param name="inFilterType">Filter type.</param>
		/// <param name="inNormalizedFreqOne">The normalized frequency.</param>
		/// <param name="qOffset">Value added to the Q of each stage.</param>
		/// <param name="inOrder">Filter order.</param>
		public EqualizerChain(BiquadFilter.BandType inFilterType, double inNormalizedFreqOne, double qOffset, int inOrder)
		{
			order = inOrder;

			// Two poles per biquad. An odd order adds one first-order pre-filter, so order 5 gives
			// two biquads plus the pre-filter. Order 0 builds no stages and passes values through.
			int lengthPass = order / 2;
			double[] intermQ = new double[lengthPass];
			double aux_PI_singleOrder = order % 2 == 0 ? Math.PI / (lengthPass * 2.0) : Math.PI / order;

			// These are the Butterworth Q values. Order 4 gives 1 / (2cos(π/8)) ≈ 0.541 and 1 /
			// (2cos(3π/8)) ≈ 1.307. Order 3 gives 1 / (2cos(π/3)) = 1.0.
			for (int i = 0; i < intermQ.Length; i++)
			{
				// Represents the desired Q value for each order segment.
				intermQ[i] = inOrder % 2 == 0 ? Math.Abs(1.0 / (2.0 * Math.Cos((aux_PI_singleOrder / 2.0) + (i * aux_PI_singleOrder)))) : Math.Abs(1.0 / (2.0 * Math.Cos((i + 1) * aux_PI_singleOrder)));
			}

			stages = new BiquadFilter[lengthPass];

			if (order % 2 != 0)
			{
				// The cast is by numeric value, so the two enums must keep matching member order.
				preFilter = new PreFilter((PreFilter.BandType)inFilterType, inNormalizedFreqOne);
			}

			for (int i = 0; i < lengthPass; i++)
			{
				// qOffset is added to every stage's Q, and 0 keeps the plain Butterworth values.
				// The peak gain is fixed at 0.
				stages[i] = new BiquadFilter(inFilterType, inNormalizedFreqOne, intermQ[i] + qOffset, 0);
			}
		}

		/// <summary>
		/// Chains the value through the optional first-order stage and every biquad stage in order.
		/// </summary>
		/// <param name="inValue">Input value.</param>
		/// <returns>Output (filtered value).</returns>
		public float Process(float inValue)
		{
			int lengthPasses = stages.Length;
			// The first-order stage runs before the biquads.
			double intermResult = preFilter != null ? preFilter.Process(inValue) : inValue;

			for (int i = 0; i < lengthPasses; i++)
			{
				intermResult = stages[i].Process((float)intermResult);
			}

			return (float)intermResult;
		}

		/// <summary>
		/// Filters a buffer forwards and then backwards.
		/// </summary>
		/// <param name="buffer">Buffer</param>
		/// <returns>Filtered buffer</returns>
		public float[] ProcessBuffer(float[] buffer)
		{
			// State is not reset here. Both passes run through the same stage state.
			float[] output = new float[buffer.Length];
			for (int n = 0; n < buffer.Length; n++)
			{
				output[n] = Process(buffer[n]);
			}

			// Reverse the order and then filter again for a zero-phase response and sharper cut-offs.
			Array.Reverse(output);
			for (int n = 0; n < output.Length; n++)
			{
				output[n] = Process(output[n]);
			}
			Array.Reverse(output);

			return output;
		}

		/// <summary>
		/// Flushes old memorized values in every stage.
		/// Usually, you want to do this to prevent unwanted popping when adjusting
		/// the filter's parameters on the fly.
		/// </summary>
		public void ResetState()
		{
			foreach (BiquadFilter t in stages)
			{
				t.ResetState();
			}

			if (preFilter != null)
			{
				preFilter.ResetState();
			}
		}

		/// <summary>
		/// Feeds an impulse and returns the index of the sample with the largest absolute response.
		/// </summary>
		/// <returns></returns>
		public int FindPeakDelay()
		{
			int indexCurrentIteration = 0;
			float greaterValue = Math.Abs(Process(1));

			for (int i = 0; i < 2000; i++)
			{
				float responseGain = Math.Abs(Process(0));
				if (Math.Abs(responseGain) > Math.Abs(greaterValue))
				{
					greaterValue = Math.Abs(responseGain);
					indexCurrentIteration = i + 1;
				}
			}
			return indexCurrentIteration;
		}
	}
}
