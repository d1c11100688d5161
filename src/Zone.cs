/*
 * Holds up to twelve samples with an enabled flag, a trigger polarity and a key-range profile.
 * TryAddSample adds a new Sample only when TryLoadSample succeeds. TryLoadSample reads a wave
 * file, picks the amp envelope from chunk notes, resamples to 44100 Hz, stores the data as
 * originals with the file's peak as decay, and sets loop positions from the first sampler loop or
 * from the full length.
 */
using System.Collections.Generic;
using System.IO;
using App.Localization;
using a;

namespace Acoustics
{
	public class Zone
	{
		private bool enabled;

		private Polarity trigger;

		private readonly List<Sample> samples = new List<Sample>();

		private ProfileBuilder keyRange;

		private static readonly int maxSamples = 12;

		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		public bool GetEnabled(){return enabled;}

		public void SetTrigger(Polarity value)
		{
			trigger = value;
		}

		public Polarity GetTrigger(){return trigger;}

		public List<Sample> GetSamples(){return samples;}

		public void SetKeyRange(ProfileBuilder value)
		{
			keyRange = value;
		}

		public ProfileBuilder GetKeyRange(){return keyRange;}

		public bool TryAddSample(string path)
		{
			// The cap is checked before the file is opened, so a full zone rejects a path without
			// reading it.
			if (GetSamples().Count >= maxSamples)
			{
				return false;
			}
			Sample sample = new Sample();
			if (!TryLoadSample(path, sample))
			{
				return false;
			}
			GetSamples().Add(sample);
			return true;
		}

		public bool TryLoadSample(string path, Sample sample)
		{
			if (sample == null)
			{
				return false;
			}
			try
			{
				using (WaveReader reader = new WaveReader(path))
				{
					if (reader.GetFormat().GetFormatTag() != Stage.Pos1 && reader.GetFormat().GetFormatTag() != Stage.Pos3)
					{
						return false;
					}
					float[] data;
					// A read returning no frames counts as failure.
					if (reader.ReadFrames(out data, 0, reader.GetFrameCount()) <= 0)
					{
						return false;
					}
					float peak = SampleMath.GetPeak(data);
					bool hasLoop = false;
					int loopEnd = 0;
					int fadeLength = 0;
					SamplerChunk samplerChunk = reader.GetChunks().Find((RiffChunk chunk) => chunk.GetId() == StringResources.GetText3()) as SamplerChunk;
					if (samplerChunk != null)
					{
						// Only notes 1 to 127 are taken; otherwise the envelope keeps the default
						// from the Sample constructor.
						if (samplerChunk.GetUnityNote() > 0 && samplerChunk.GetUnityNote() < 128)
						{
							sample.SetAmpEnvelope(NoteConverter.GetNote(samplerChunk.GetUnityNote()));
						}
						// Only the first loop is used, and only for types 0 and 2, with 0 giving
						// Forward and 2 Backward; its start is stored as the loop end setting and
						// its end as the fade length.
						if (samplerChunk.GetLoops().Count > 0 && (samplerChunk.GetLoops()[0].GetLoopType() == 0 || samplerChunk.GetLoops()[0].GetLoopType() == 2))
						{
							hasLoop = true;
							loopEnd = samplerChunk.GetLoops()[0].GetStart();
							fadeLength = samplerChunk.GetLoops()[0].GetEnd();
							sample.SetLoopEnabled(true);
							sample.SetLoopDirection((samplerChunk.GetLoops()[0].GetLoopType() == 0) ? Sample.LoopDirection.Forward : Sample.LoopDirection.Backward);
						}
					}
					InstrumentChunk instrumentChunk = reader.GetChunks().Find((RiffChunk chunk) => chunk.GetId() == StringResources.GetText5()) as InstrumentChunk;
					if (instrumentChunk != null && instrumentChunk.GetUnshiftedNote() > 0 && instrumentChunk.GetUnshiftedNote() < 128 && instrumentChunk.GetUnshiftedNote() != sample.GetAmpEnvelope().Note)
					{
						sample.SetAmpEnvelope(NoteConverter.GetNote(instrumentChunk.GetUnshiftedNote()));
					}
					// Files at another rate are resampled to the 44100 Hz the editor renders at.
					int sampleRate = 44100;
					if (sampleRate != reader.GetFormat().GetSampleRate())
					{
						data = Resampler.Resample(data, reader.GetFormat().GetSampleRate(), sampleRate);
					}
					sample.SetFilePath(path);
					sample.SetOriginalSamples(data);
					// The decay takes the peak measured before resampling, so a later CopyAndScale
					// multiplies the originals by it; a peak of 0.5 halves each value.
					sample.SetDecay(peak);
					if (hasLoop)
					{
						sample.GetLoopSettings().SetStart(0);
						sample.GetLoopSettings().SetEnd(loopEnd);
						sample.GetLoopSettings().SetFadeLength(fadeLength);
					}
					else
					{
						sample.GetLoopSettings().SetStart(0);
						sample.GetLoopSettings().SetFadeLength(sample.GetOriginalSamples().Length);
						// Without a loop, the fade length is the full length after resampling and
						// the end sits 4 samples before it, for example 996 for 1000 samples.
						sample.GetLoopSettings().SetEnd(sample.GetLoopSettings().GetFadeLength() - 4);
					}
					if (sample.Name == StringResources.GetText138())
					{
						sample.Name = Path.GetFileNameWithoutExtension(path).Replace(StringResources.GetText135(), StringResources.GetText140());
					}
				}
			}
			catch
			{
				// Any exception while opening or reading turns into false, and values already set
				// on the sample stay as they are.
				return false;
			}
			return true;
		}

		public void EnsureSamples(Sample sample)
		{
			if (sample.GetOriginalSamples() == null)
			{
				int count = ((sample.GetOriginalSamples() != null) ? sample.GetOriginalSamples().Length : 0);
				sample.SetOriginalSamples(new float[count]);
			}
		}

		public float[] RenderSamples(int sampleRate)
		{
			if (GetSamples().Count < 1)
			{
				return new float[0];
			}
			Sample sample = GetSamples()[0];
			// Only the length of the first sample's working buffer is passed on; its data and the
			// other samples are not used here.
			return GetKeyRange().Synthesize(sample.GetSamples().Length);
		}
	}
}
