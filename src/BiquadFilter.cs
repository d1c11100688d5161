using System;

namespace Acoustics
{
	/// <summary>
	/// Second-order IIR (biquad) filter with a selectable response type.
	/// </summary>
	internal class BiquadFilter
	{
		/// <summary>
		/// The response each member gets is set by its case in UpdateCoefficients. EqualizerChain
		/// casts this enum to PreFilter's by numeric value, so reordering members changes both.
		/// </summary>
		public enum BandType
		{
			/// <summary>
			/// Low-pass
			/// </summary>
			LowPass,
			/// <summary>
			/// High-pass
			/// </summary>
			LowPassInverted,
			/// <summary>
			/// Band-pass - constant 0 dB peak gain
			/// </summary>
			HighPass,
			/// <summary>
			/// Notch
			/// </summary>
			HighPassInverted,
			/// <summary>
			/// Peaking, boost or cut by the sign of the gain
			/// </summary>
			PeakBoost,
			/// <summary>
			/// Low shelf
			/// </summary>
			PeakCut,
			/// <summary>
			/// High shelf
			/// </summary>
			LowShelf,
			/// <summary>
			/// First-order low-pass
			/// </summary>
			HighShelf,
			/// <summary>
			/// First-order high-pass
			/// </summary>
			FirstOrderLowPass
		}

		/// <summary>
		/// The response type in use.
		/// </summary>
		private BandType type;

		/// <summary>
		/// Internal recursive filter constants.
		/// </summary>
		private double b0;

		/// <summary>
		/// The output is b0·x + b1·x₁ + b2·x₂ − a1·y₁ − a2·y₂, with the leading denominator term
		/// normalised to 1.
		/// </summary>
		private double b1;
		private double b2;
		private double a1;
		private double a2;

		/// <summary>
		/// Normalized cutoff frequency
		/// </summary>
		private double frequency;

		/// <summary>
		/// Factor Q
		/// </summary>
		private double quality;

		/// <summary>
		/// Gain of peak
		/// </summary>
		private double peakGain;

		/// <summary>
		/// Internal state, initialized to zero on reset.
		/// </summary>
		private double z1;

		/// <summary>
		/// z1 and z2 are the two state registers of the transposed direct form. They carry over
		/// between calls to Process.
		/// </summary>
		private double z2;

		/// <summary>
		/// Initializes an instance of <see cref="BiquadFilter"/> with default values.
		/// </summary>
		public BiquadFilter()
		{
			type = BandType.LowPass;
			// The default constructor never calls UpdateCoefficients. b0 = 1 with all other terms
			// zero passes input unchanged until Configure is called.
			b0 = 1.0;
			b1 = b2 = a1 = a2 = 0.0;
			frequency = 0.5;
			quality = 0.707;
			peakGain = 0.0;
			z1 = z2 = 0.0;
		}


		/// <summary>
		/// Initializes an instance of <see cref="BiquadFilter"/> with specified values.
		/// </summary>
		/// <param name="type">The filter response type</param>
		/// <param name="normalizedFreq">Normalized filter frequency</param>
		/// <param name="q">The quality factor of the filter</param>
		/// <param name="param">The peak gain in dB</param>
		public BiquadFilter(BandType type, double normalizedFreq, double q, double param)
		{
			Configure(type,
					normalizedFreq,
					q,
					param);
			// State is cleared so a new instance starts from silence.
			z1 = z2 = 0.0;
		}

		/// <summary>
		/// Exchanges the feed-forward and feedback coefficients, scaled by the reciprocal of the leading gain.
		/// </summary>
		public void Invert()
		{
			// Swaps the numerator and denominator terms, scaled by 1 / b0 / 1.3. For example, b0 =
			// 0.5 gives a scale of about 1.538. State is left unchanged.
			double gain = 1.0 / b0 / 1.3;
			double oldA1 = a1;
			double oldA2 = a2;
			a1 = b1 * gain;
			a2 = b2 * gain;
			b0 = gain;
			b1 = oldA1 * gain;
			b2 = oldA2 * gain;
		}

		/// <summary>
		/// Sets the type of filter being used.
		/// </summary>
		/// <param name="inputType">The input.</param>
		private void SetType(BandType inputType)
		{
			type = inputType;
			UpdateCoefficients();
		}

		/// <summary>
		/// Sets the q.
		/// </summary>
		/// <param name="inputQ">The input.</param>
		private void SetQ(double inputQ)
		{
			quality = inputQ;
			UpdateCoefficients();
		}

		/// <summary>
		/// Sets the normalized cut-off frequency.
		/// </summary>
		/// <param name="inputNormalizedCutOffFrequency">The input.</param>
		private void SetFrequency(double inputNormalizedCutOffFrequency)
		{
			frequency = inputNormalizedCutOffFrequency;
			UpdateCoefficients();
		}

		/// <summary>
		/// Sets the gain of peak.
		/// </summary>
		/// <param name="inputGainOfPeak">The input.</param>
		private void SetPeakGain(double inputGainOfPeak)
		{
			peakGain = inputGainOfPeak;
			UpdateCoefficients();
		}

		/// <summary>
		/// Combines the other methods in an unique setter for the parameters of the filter.
		/// </summary>
		/// <param name="inputType">The input type.</param>
		/// <param name="inputNormalizedCutOffFrequency">The input normalized cut off frequency.</param>
		/// <param name="inputQ">The input q.</param>
		/// <param name="inputGainOfPeak">The input gain of peak.</param>
		public void Configure(BandType inputType, double inputNormalizedCutOffFrequency, double inputQ, double inputGainOfPeak)
		{
			// The fields are assigned directly so that only the final setter recomputes the
			// coefficients, once.
			type = inputType;
			quality = inputQ;
			frequency = inputNormalizedCutOffFrequency;
			SetPeakGain(inputGainOfPeak);
		}

		/// <summary>
		/// Internal usage only. This method will update the coefficients for the current type.
		/// </summary>
		private void UpdateCoefficients()
		{
			// The gain is converted from dB to linear using its absolute value, so 6 dB gives
			// about 1.995. The sign of peakGain selects the boost or cut branch.
			double local_a;
			// gain of associated peak of pole freq (linear)
			double local_gainPeak = Math.Pow(10.0, Math.Abs(peakGain) / 20.0);
			// the tangent of the angle (frequency) of the analog prototype
			double local_frequencyAngle = Math.Tan(Math.PI * frequency);

			// The tangent is the pre-warped analog frequency, so frequency must stay below 0.5.
			// For example, 0.25 gives tan(π/4) = 1.
			switch (type)
			{
				case BandType.LowPass:
					// local_a divides everything by the leading denominator term. With K = 1 and Q
					// = 0.707 it is 1 / 3.414, about 0.293.
					local_a = 1.0 / (1.0 + local_frequencyAngle / quality + local_frequencyAngle * local_frequencyAngle);
					b0 = local_frequencyAngle * local_frequencyAngle * local_a;
					// gain of the two zeros @ z=-1
					b1 = 2.0 * b0;
					b2 = b0;
					a1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
					a2 = (1.0 - local_frequencyAngle / quality + local_frequencyAngle * local_frequencyAngle) * local_a;
					break;
				case BandType.LowPassInverted:
					local_a = 1.0 / (1.0 + local_frequencyAngle / quality + local_frequencyAngle * local_frequencyAngle);
					b0 = 1.0 * local_a;
					b1 = -2.0 * b0;
					b2 = b0;
					a1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
					a2 = (1.0 - local_frequencyAngle / quality + local_frequencyAngle * local_frequencyAngle) * local_a;
					break;
				case BandType.HighPass:
					local_a = 1.0 / (1.0 + local_frequencyAngle / quality + local_frequencyAngle * local_frequencyAngle);
					b0 = local_frequencyAngle / quality * local_a;
					b1 = 0.0;
					b2 = -b0;
					a1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
					a2 = (1.0 - local_frequencyAngle / quality + local_frequencyAngle * local_frequencyAngle) * local_a;
					break;
				case BandType.HighPassInverted:
					local_a = 1.0 / (1.0 + local_frequencyAngle / quality + local_frequencyAngle * local_frequencyAngle);
					b0 = (1.0 + local_frequencyAngle * local_frequencyAngle) * local_a;
					b1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
					b2 = b0;
					a1 = b1;
					a2 = (1.0 - local_frequencyAngle / quality + local_frequencyAngle * local_frequencyAngle) * local_a;
					break;
				case BandType.PeakBoost:
					// The cut branch swaps numerator and denominator, so it exactly inverts a
					// boost of the same size.
					if (peakGain >= 0.0) // boost
					{
						local_a = 1.0 / (1.0 + 1.0 / quality * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle);
						b0 = (1.0 + local_gainPeak / quality * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						b1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
						b2 = (1.0 - local_gainPeak / quality * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						a1 = b1;
						a2 = (1.0 - 1.0 / quality * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
					}
					else // cut
					{
						local_a = 1.0 / (1.0 + local_gainPeak / quality * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle);
						b0 = (1.0 + 1.0 / quality * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						b1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
						b2 = (1.0 - 1.0 / quality * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						a1 = b1;
						a2 = (1.0 - local_gainPeak / quality * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
					}
					break;
				case BandType.PeakCut:
					if (peakGain >= 0.0) // boost
					{
						// This case uses √2 in place of quality, so Q has no effect here.
						local_a = 1.0 / (1.0 + Math.Sqrt(2.0) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle);
						b0 = (1.0 + Math.Sqrt(2.0 * local_gainPeak) * local_frequencyAngle + local_gainPeak * local_frequencyAngle * local_frequencyAngle) * local_a;
						b1 = 2.0 * (local_gainPeak * local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
						b2 = (1.0 - Math.Sqrt(2.0 * local_gainPeak) * local_frequencyAngle + local_gainPeak * local_frequencyAngle * local_frequencyAngle) * local_a;
						a1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
						a2 = (1.0 - Math.Sqrt(2.0) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
					}
					else // cut
					{
						local_a = 1.0 / (1.0 + Math.Sqrt(2.0 * local_gainPeak) * local_frequencyAngle + local_gainPeak * local_frequencyAngle * local_frequencyAngle);
						b0 = (1.0 + Math.Sqrt(2.0) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						b1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
						b2 = (1.0 - Math.Sqrt(2.0) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						a1 = 2.0 * (local_gainPeak * local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
						a2 = (1.0 - Math.Sqrt(2.0 * local_gainPeak) * local_frequencyAngle + local_gainPeak * local_frequencyAngle * local_frequencyAngle) * local_a;
					}
					break;
				case BandType.LowShelf:
					if (peakGain >= 0.0) // boost
					{
						local_a = 1.0 / (1.0 + Math.Sqrt(2.0) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle);
						b0 = (local_gainPeak + Math.Sqrt(2.0 * local_gainPeak) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						b1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - local_gainPeak) * local_a;
						b2 = (local_gainPeak - Math.Sqrt(2.0 * local_gainPeak) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						a1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
						a2 = (1.0 - Math.Sqrt(2.0) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
					}
					else // cut
					{
						local_a = 1.0 / (local_gainPeak + Math.Sqrt(2.0 * local_gainPeak) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle);
						b0 = (1.0 + Math.Sqrt(2.0) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						b1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - 1.0) * local_a;
						b2 = (1.0 - Math.Sqrt(2.0) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
						a1 = 2.0 * (local_frequencyAngle * local_frequencyAngle - local_gainPeak) * local_a;
						a2 = (local_gainPeak - Math.Sqrt(2.0 * local_gainPeak) * local_frequencyAngle + local_frequencyAngle * local_frequencyAngle) * local_a;
					}
					break;
				case BandType.HighShelf:
					// These are first-order terms. With b2 and a2 at zero, z2 stays zero in
					// Process.
					local_a = 1.0 / (1.0 / local_frequencyAngle + 1.0);
					b0 = b1 = local_a;
					a1 = (1.0 - 1.0 / local_frequencyAngle) * local_a;
					b2 = a2 = 0.0;
					break;
				case BandType.FirstOrderLowPass:
					local_a = 1.0 / (local_frequencyAngle + 1.0);
					b0 = local_a;
					b1 = -local_a;
					a1 = (local_frequencyAngle - 1.0) * local_a;
					b2 = a2 = 0.0;
					break;
			}
		}

		/// <summary>
		/// Clears the delay line. Prevents audible popping.
		/// </summary>
		public void ResetState()
		{
			// Only the state is cleared. The coefficients are kept.
			z1 = z2 = 0;
		}

		/// <summary>
		/// Process a single input and output 1 filtered one.
		/// </summary>
		/// <param name="inputFloat">The input.</param>
		/// <returns>The output.</returns>
		public float Process(float inputFloat)
		{
			// The output needs just the current input and z1. z1 and z2 are then updated for the
			// next sample.
			double local_outValue = inputFloat * b0 + z1;
			z1 = inputFloat * b1 + z2 - a1 * local_outValue;
			z2 = inputFloat * b2 - a2 * local_outValue;
			return (float)local_outValue;
		}

		/// <summary>
		/// Processes a buffer of audio forwards and then backwards.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <returns>Output values.</returns>
		public float[] ProcessBuffer(float[] buffer)
		{
			// State is not reset before or between the passes. The backward pass starts from the
			// state the forward pass left, and two passes square the magnitude response.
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

			// The second reverse restores the original sample order.
			Array.Reverse(output);

			return output;
		}

		/// <summary>
		/// Feeds an impulse and returns the index of the sample with the largest absolute response.
		/// </summary>
		/// <returns></returns>
		public int FindPeakDelay()
		{
			int indexCurrentIteration = 0;
			// This drives the live filter state, so call ResetState before measuring and
			// afterwards. The result ranges from 0 to 2000, and ties keep the earliest index.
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
