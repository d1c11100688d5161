namespace Acoustics
{
	/// <summary>
	/// Models a sequence of <see cref="BiquadSectionAlt"/> high-pass stages, using a 'pipeline' approach.
	/// The <see cref="Process(double)"/> method will forward an input sample through every stage in order.
	/// </summary>
	public class BiquadChainAlt
	{
		protected BiquadSectionAlt[] sections;

		/// <summary>
		/// Initialize a new instance of <see cref="BiquadChainAlt"/> for one-at-a-time processing.
		/// </summary>
		/// <param name="cutOffFreq">Filter frequency</param>
		/// <param name="order">Number of stages</param>
		/// <param name="sampleRate">Audio Sampling rate</param>
		public BiquadChainAlt(double cutOffFreq, int order, double sampleRate)
		{
			sections = new BiquadSectionAlt[order];
			for (int i = 0; i < order; i++)
			{
				// Sections are numbered from 1 and told the total pole count, two per section. For
				// example, order 2 gives sections 1 and 2 of a 4-pole design.
				sections[i] = new BiquadSectionAlt(cutOffFreq, i + 1, order * 2, sampleRate);
			}
		}

		/// <summary>
		/// Filter one sample by pipelining it through every <see cref="BiquadSectionAlt"/>.
		/// </summary>
		/// <param name="input">Input value</param>
		/// <returns>Output value</returns>
		public double Process(double input)
		{
			double output = input;
			// Each section keeps its own history, so one chain must see the samples of a single
			// signal in order.
			foreach (BiquadSectionAlt t in sections)
			{
				output = t.Process(output);
			}
			return output;
		}
	}
}
