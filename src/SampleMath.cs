using System;

namespace a
{
	/// <summary>
	/// Level measures of sample data.
	/// </summary>
	public static class SampleMath
	{
		/// <summary>
		/// The peak magnitude of the data.
		/// </summary>
		public static float GetPeak(float[] data)
		{
			float peak = 0f;
			foreach (float value in data)
			{
				peak = Math.Max(peak, Math.Abs(value));
			}
			return peak;
		}

		/// <summary>
		/// The level in decibels of a linear gain: 20·log10(gain).
		/// </summary>
		public static float ToDecibels(float gain)
		{
			return (float)(20.0 * Math.Log10(gain));
		}

		/// <summary>
		/// Scales the data so that its peak lands at the level given in decibels.
		/// </summary>
		public static void Normalize(float[] data, float peak, float decibels)
		{
			float factor = (float)Math.Pow(10.0, decibels / 20.0) / peak;
			for (int i = 0; i < data.Length; i++)
			{
				data[i] *= factor;
			}
		}
	}
}
