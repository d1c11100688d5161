/*
 * Runs the program's filter, quantizer, resampler, equalizer and noise-shaper classes on sine
 * tones from Harness.Tone and judges them by level and by period count. Gain feeds a tone through
 * any per-sample function and compares RMS levels over the second half only, so start-up
 * transients are left out. Periods counts rising zero crossings to show that a tone's pitch
 * survived. Filters keep state from one sample to the next, so a filter measured at two
 * frequencies usually gets a separate instance for each.
 */
using System;
using Xunit;

namespace Acoustics.Tests
{
	/// <summary>
	/// The filter and sound classes as a caller uses them, on tones and impulses.
	/// </summary>
	public class FilterTests
	{
		/// <summary>
		/// Divides by the count of values from index from to the end, so from must be below
		/// data.Length or the result is NaN.
		/// </summary>
		private static double Rms(float[] data, int from)
		{
			double sum = 0;
			for (int i = from; i < data.Length; i++)
			{
				sum += data[i] * data[i];
			}
			return Math.Sqrt(sum / (data.Length - from));
		}

		/// <summary>
		/// The output level over the input level of a tone, once the filter settled.
		/// </summary>
		private static double Gain(Func<float, float> filter, double frequency)
		{
			float[] tone = Harness.Tone(frequency, 44100, 8820);
			float[] output = new float[tone.Length];
			for (int i = 0; i < tone.Length; i++)
			{
				output[i] = filter(tone[i]);
			}
			// 8820 frames at 44100 Hz is 0.2 s; skipping the first 4410 frames measures only the
			// last 0.1 s, which is ten periods of a 100 Hz tone.
			return Rms(output, 4410) / Rms(tone, 4410);
		}

		/// <summary>
		/// Counts rises from negative to zero or above. A tone that starts at sin 0 = 0 has no
		/// counted crossing at frame 0, so one second of 200 Hz gives 199, hence the range 199 to
		/// 200 below.
		/// </summary>
		private static int Periods(float[] data)
		{
			int count = 0;
			for (int i = 1; i < data.Length; i++)
			{
				count += data[i - 1] < 0 && data[i] >= 0 ? 1 : 0;
			}
			return count;
		}

		[Fact]
		public void BandpassPassesItsBandAndDampsOutside()
		{
			// One filter per tone, so no tone starts from state that another tone left behind.
			BandpassFilter low = new BandpassFilter(500, 5000, 2, 44100);
			BandpassFilter mid = new BandpassFilter(500, 5000, 2, 44100);
			BandpassFilter high = new BandpassFilter(500, 5000, 2, 44100);

			// The constructor is given 500 and 5000. 2000 Hz, between them, must keep its level
			// within 5%, while 100 Hz and 15000 Hz must drop below 5%.
			Assert.InRange(Gain(x => (float)mid.Process(x), 2000), 0.95, 1.05);
			Assert.True(Gain(x => (float)low.Process(x), 100) < 0.05);
			Assert.True(Gain(x => (float)high.Process(x), 15000) < 0.05);
		}

		[Fact]
		public void QuantizerRoundsAwayTowardZeroOrDecimates()
		{
			Quantizer quantizer = new Quantizer();
			// With 2 bits every expected output is a multiple of 0.25. Primary moves 0.3 out to
			// 0.5 and 0.1 to 0.25, and Secondary moves them in to 0.25 and 0.
			quantizer.Bits = 2;
			float[] input = { 0.3f, -0.3f, 0.1f, 0.6f, 0f };

			quantizer.Mode = Level.Primary;
			Assert.Equal(new[] { 0.5f, -0.5f, 0.25f, 0.75f, 0f }, quantizer.Quantize(input));
			quantizer.Mode = Level.Secondary;
			Assert.Equal(new[] { 0.25f, -0.25f, 0f, 0.5f, 0f }, quantizer.Quantize(input));
			Assert.Equal(-0.25f, quantizer.Quantize(-0.3f));
			quantizer.Mode = Level.Tertiary;
			// The expected buffer keeps the values at counts 0 and 3 and zeroes the rest; the
			// later single calls at counts 5, 6 and 7 give 0, 0.3 and 0.
			quantizer.Decimation = 3;
			Assert.Equal(new[] { 0.3f, 0f, 0f, 0.6f, 0f }, quantizer.Quantize(input));
			// The per-sample form goes on counting from where the five-sample buffer left off.
			Assert.Equal(new[] { 0f, 0.3f, 0f }, new[] { quantizer.Quantize(0.3f), quantizer.Quantize(0.3f), quantizer.Quantize(0.3f) });
			// Bits is clamped: 40 reads back as 16.
			quantizer.Bits = 40;
			Assert.Equal(16, quantizer.Bits);
		}

		[Fact]
		public void ResamplerKeepsTheToneAndGivesTheLength()
		{
			float[] tone = Harness.Tone(200, 44100, 44100);

			// Converting 44100 Hz to 48000 Hz turns 44100 frames into 48000; decimating by 2 gives
			// 22050 and interpolating by 2 gives 88200.
			float[] resampled = Resampler.Resample(tone, 44100, 48000);
			float[] decimated = Resampler.Decimate(tone, 44100, 2);
			float[] interpolated = Resampler.Interpolate(tone, 44100, 2);

			Assert.Equal(48000, resampled.Length);
			Assert.Equal(22050, decimated.Length);
			Assert.Equal(88200, interpolated.Length);
			foreach (float[] output in new[] { resampled, decimated, interpolated })
			{
				// One second of 200 Hz in each.
				Assert.InRange(Periods(output), 199, 200);
				// A sine of peak 0.5 has an RMS of 0.5/√2 ≈ 0.354; the first quarter is skipped so
				// the conversion's start does not count.
				Assert.InRange(Rms(output, output.Length / 4), 0.33, 0.37);
			}
		}

		[Fact]
		public void EqualizerChainsOfOddAndEvenOrderLowPass()
		{
			foreach (int order in new[] { 1, 2, 3, 4 })
			{
				// 2000.0 / 44100 ≈ 0.045 gives the cutoff as a fraction of the sample rate.
				EqualizerChain pass = new EqualizerChain(BiquadFilter.BandType.LowPass, 2000.0 / 44100, 0, order);
				EqualizerChain stop = new EqualizerChain(BiquadFilter.BandType.LowPass, 2000.0 / 44100, 0, order);
				Assert.InRange(Gain(pass.Process, 100), 0.98, 1.02);
				Assert.True(Gain(stop.Process, 15000) < 0.1, "order " + order);
			}
			// An odd order's first-order stage follows the type: high-pass for the high-pass
			// biquads, nothing for a notch.
			EqualizerChain highPass = new EqualizerChain(BiquadFilter.BandType.LowPassInverted, 2000.0 / 44100, 0, 1);
			EqualizerChain notch = new EqualizerChain(BiquadFilter.BandType.HighPassInverted, 2000.0 / 44100, 0, 1);
			Assert.True(Gain(highPass.Process, 100) < 0.1);
			// The notch chain is reused for both tones; the half of each tone that Gain skips lets
			// it settle.
			Assert.InRange(Gain(notch.Process, 100), 0.98, 1.02);
			Assert.InRange(Gain(notch.Process, 2000), 0.98, 1.02);
		}

		[Fact]
		public void EqualizerChainResetClearsItsStages()
		{
			EqualizerChain chain = new EqualizerChain(BiquadFilter.BandType.LowPass, 0.05, 0, 3);
			float first = chain.Process(1f);
			chain.Process(1f);
			// After ResetState the chain must give the same answer to its first input as it did
			// when new.
			chain.ResetState();

			Assert.Equal(first, chain.Process(1f));
			chain.ResetState();
			Assert.Equal(new EqualizerChain(BiquadFilter.BandType.LowPass, 0.05, 0, 3).FindPeakDelay(), chain.FindPeakDelay());
		}

		[Fact]
		public void SecondOrderFilterLowAndHighPass()
		{
			SecondOrderFilter low = new SecondOrderFilter(1000, 44100, SecondOrderFilter.FilterMode.LowPass, 0);
			SecondOrderFilter lowStop = new SecondOrderFilter(1000, 44100, SecondOrderFilter.FilterMode.LowPass, 0);
			SecondOrderFilter high = new SecondOrderFilter(1000, 44100, SecondOrderFilter.FilterMode.HighPass, 0);
			SecondOrderFilter highStop = new SecondOrderFilter(1000, 44100, SecondOrderFilter.FilterMode.HighPass, 0);

			Assert.InRange(Gain(x => { low.Process(x); return low.Output; }, 100), 0.95, 1.05);
			Assert.True(Gain(x => { lowStop.Process(x); return lowStop.Output; }, 10000) < 0.05);
			Assert.InRange(Gain(x => { high.Process(x); return high.Output; }, 10000), 0.95, 1.05);
			Assert.True(Gain(x => { highStop.Process(x); return highStop.Output; }, 100) < 0.05);
		}

		[Fact]
		public void BiquadProcessBufferAndPeakDelay()
		{
			BiquadFilter filter = new BiquadFilter(BiquadFilter.BandType.LowPass, 0.05, 0.707, 0);
			float[] noisy = Harness.Tone(100, 44100, 8820);
			// Adding +0.2 and -0.2 to alternate frames puts a square wave at half the sample rate
			// on top of the tone. 8820 is even, so i + 1 stays in range.
			for (int i = 0; i < noisy.Length; i += 2)
			{
				noisy[i] += 0.2f;
				noisy[i + 1] -= 0.2f;
			}

			float[] smooth = filter.ProcessBuffer(noisy);
			Assert.Equal(noisy.Length, smooth.Length);
			// The Nyquist-rate noise is gone and the tone stays in phase, since the two passes
			// cancel their delays.
			for (int i = 2000; i < 6000; i++)
			{
				// Only frames 2000 to 5999 are compared to the clean tone, leaving out both ends.
				Assert.InRange(smooth[i], Harness.Tone(100, 44100, 8820)[i] - 0.01f, Harness.Tone(100, 44100, 8820)[i] + 0.01f);
			}
			filter.ResetState();
			Assert.InRange(filter.FindPeakDelay(), 2, 6);
			Assert.Equal(0, new BiquadFilter().FindPeakDelay());
		}

		[Fact]
		public void NoiseShaperRemovesDcAndKeepsTheTone()
		{
			float[] input = Harness.Tone(1000, 44100, 88200);
			for (int i = 0; i < input.Length; i++)
			{
				input[i] = input[i] * 0.6f + 0.3f;
			}

			float[] output = NoiseShaper.Shape(input);
			double mean = 0;
			// The tone has amplitude 0.3 around a DC of 0.3. Only the last 22050 frames, from
			// frame 66150 on, are averaged.
			for (int i = 66150; i < output.Length; i++)
			{
				mean += output[i];
			}
			Assert.InRange(mean / 22050, -0.01, 0.01);
			// A sine of amplitude 0.3 has an RMS of 0.3/√2 ≈ 0.212, so the tone keeps its level
			// once the offset is gone.
			Assert.InRange(Rms(output, 66150), 0.2, 0.22);
		}
	}
}
