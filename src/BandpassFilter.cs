namespace Acoustics
{
	/// <summary>
	/// Band-pass filter: a low-pass chain followed by a high-pass chain.
	/// </summary>
	public class BandpassFilter
	{
		/// <summary>
		/// Audio low-pass chain.
		/// </summary>
		protected BiquadChain lowPassChain;

		/// <summary>
		/// Audio high-pass chain.
		/// </summary>
		protected BiquadChainAlt highPassChain;

		/// <summary>
		/// Creates a new instance of <see cref="BandpassFilter"/>.
		/// </summary>
		/// <param name="highPassCut">The cut-off frequency of the high-pass chain.</param>
		/// <param name="lowPassCut">The cut-off frequency of the low-pass chain.</param>
		/// <param name="order">Number of stages in each chain.</param>
		/// <param name="sampleRate">The sampling rate of the signal.</param>
		public BandpassFilter(double highPassCut, double lowPassCut, int order, double sampleRate)
		{
			// lowPassCut sets the low-pass chain and highPassCut the high-pass chain. The pass band lies
			// between them only while highPassCut is the lower of the two.
			lowPassChain = new BiquadChain(lowPassCut, order, sampleRate);
			highPassChain = new BiquadChainAlt(highPassCut, order, sampleRate);
		}

		/// <summary>
		/// Filters one sample.
		/// </summary>
		/// <param name="input">The input sample.</param>
		public double Process(double input)
		{
			// The low-pass chain runs first. Both chains keep state, so every sample of one signal
			// must go through the same instance.
			return highPassChain.Process(lowPassChain.Process(input));
		}
	}
}
