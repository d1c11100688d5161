using System;
using System.Collections.Generic;
using NAudio.Wave;

namespace a
{
	/// <summary>
	/// Reads a WAV file: its format, its frames as mono floats and its extra chunks. The decoding
	/// is handed on to NAudio.
	/// </summary>
	public class WaveReader : IDisposable
	{
		private readonly WaveFileReader reader;

		private readonly SampleFormat format;

		private List<RiffChunk> chunks;

		/// <summary>
		/// Opens the file; a file that is not a WAV file throws.
		/// </summary>
		public WaveReader(string path)
		{
			reader = new WaveFileReader(path);
			format = new SampleFormat((Acoustics.Stage)reader.WaveFormat.Encoding, reader.WaveFormat.SampleRate);
		}

		/// <summary>
		/// The file's format.
		/// </summary>
		public SampleFormat GetFormat(){return format;}

		/// <summary>
		/// The number of frames in the file.
		/// </summary>
		public int GetFrameCount()
		{
			return (int)(reader.Length / reader.WaveFormat.BlockAlign);
		}

		/// <summary>
		/// Reads count frames from frame start, each the mean of its channels; returns the number
		/// of frames read, and data holds exactly that many.
		/// </summary>
		public int ReadFrames(out float[] data, int start, int count)
		{
			int channels = reader.WaveFormat.Channels;
			reader.Position = (long)start * reader.WaveFormat.BlockAlign;
			ISampleProvider provider = reader.ToSampleProvider();
			float[] buffer = new float[count * channels];
			int read = 0;
			int n;
			while (read < buffer.Length && (n = provider.Read(buffer, read, buffer.Length - read)) > 0)
			{
				read += n;
			}
			data = new float[read / channels];
			for (int i = 0; i < data.Length; i++)
			{
				float sum = 0f;
				for (int c = 0; c < channels; c++)
				{
					sum += buffer[i * channels + c];
				}
				data[i] = sum / channels;
			}
			return data.Length;
		}

		/// <summary>
		/// The file's chunks other than fmt and data; smpl and inst chunks come as
		/// <see cref="SamplerChunk"/> and <see cref="InstrumentChunk"/>. They are read once.
		/// </summary>
		public List<RiffChunk> GetChunks()
		{
			if (chunks != null)
			{
				return chunks;
			}
			chunks = new List<RiffChunk>();
			foreach (NAudio.Wave.RiffChunk chunk in reader.ExtraChunks)
			{
				string id = chunk.IdentifierAsString;
				byte[] body = reader.GetChunkData(chunk);
				if (id == SamplerChunk.ChunkId)
				{
					chunks.Add(new SamplerChunk(body));
				}
				else if (id == InstrumentChunk.ChunkId)
				{
					chunks.Add(new InstrumentChunk(body));
				}
				else
				{
					chunks.Add(new RiffChunk(id));
				}
			}
			return chunks;
		}

		public void Dispose()
		{
			reader.Dispose();
		}
	}

	/// <summary>
	/// A WAV file's format tag and sample rate.
	/// </summary>
	public class SampleFormat
	{
		private readonly Acoustics.Stage tag;

		private readonly int rate;

		public SampleFormat(Acoustics.Stage tag, int rate)
		{
			this.tag = tag;
			this.rate = rate;
		}

		/// <summary>
		/// The format tag: Pos1 for PCM, Pos3 for float.
		/// </summary>
		public Acoustics.Stage GetFormatTag(){return tag;}

		/// <summary>
		/// The sample rate in Hz.
		/// </summary>
		public int GetSampleRate(){return rate;}
	}
}
