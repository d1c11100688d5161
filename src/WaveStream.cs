using System;
using System.IO;

namespace Acoustics
{
	/// <summary>
	/// Wave stream that is backed by a MemoryStream.
	/// </summary>
	public class WaveStream : Stream, IDisposable
	{
		/// <summary>
		/// InnerStream may be set to null. Every member then reports an empty, unusable stream
		/// instead of throwing.
		/// </summary>
		private Stream innerStream;

		/// <summary>
		/// Gets or sets the source.
		/// </summary>
		/// <value>The source.</value>
		public Stream InnerStream
		{
			get { return innerStream; }
			set { innerStream = value; }
		}

		/// <summary>
		/// Initialize a new <see cref="WaveStream"/> with a new <see cref="MemoryStream"/>.
		/// </summary>
		public WaveStream()
		{
			InnerStream = new MemoryStream();
		}

		/// <summary>
		/// Initialize a new <see cref="WaveStream"/> holding a PCM wave file built from floating point audio.
		/// </summary>
		/// <param name="data">The audio buffer - floating point format.</param>
		/// <param name="sampleRate">Sampling frequency.</param>
		/// <param name="bitsPerSample">Bits per sample; the data and its header are always 16-bit.</param>
		/// <param name="numChannels">Number of channels, usually 1 or 2.</param>
		public WaveStream(float[] data, int sampleRate, int bitsPerSample, int numChannels)
		{
			InnerStream = new MemoryStream();
			ToneParameters wfx = new ToneParameters();
			// ToneParameters fields only carry the format values. The comments on each Write show
			// which header field each one fills.
			wfx.FormatTag = Stage.Pos1;
			wfx.Channels = numChannels;
			wfx.SampleRate = sampleRate;
			// The header describes the 16-bit data written below. For example, 44100 Hz mono gives
			// a byte rate of 88200 and a block align of 2.
			wfx.ByteRate = sampleRate * 16 * numChannels / 8;
			wfx.BlockAlign = 16 * numChannels / 8;
			wfx.BitsPerSample = 16;

			BinaryWriter bw = new BinaryWriter(InnerStream);
			// BinaryWriter writes little-endian, and these ASCII characters encode to one byte
			// each.
			bw.Write(new char[4] { 'R', 'I', 'F', 'F' }); // ASCII
			// The data size counts two bytes per float value. For example, 1000 values give 2000
			// bytes. The converted buffer must hold at least this many.
			int sizeOfData = data.Length * 2; // Int16 has 2 bytes.
			// The RIFF size leaves out its own 8-byte header. 36 is 4 for "WAVE", 24 for the fmt
			// chunk and 8 for the data header, so 2000 bytes of data give 2036.
			int riffSize = 36 + sizeOfData;
			bw.Write(riffSize);
			bw.Write(new char[4] { 'W', 'A', 'V', 'E' });
			bw.Write(new char[4] { 'f', 'm', 't', ' ' });
			// 16 is the fmt chunk body length for PCM.
			bw.Write(16);
			// Boxing lets Convert read the enum's underlying value, which must fit in an Int16.
			bw.Write(Convert.ToInt16((object)wfx.FormatTag)); // Audio format
			bw.Write(Convert.ToInt16(wfx.Channels)); // Num of Channels
			bw.Write(wfx.SampleRate); // Sampling frequency
			bw.Write(wfx.ByteRate); // Byte rate = sampleRate * bitsPerSample * numChannels / 8
			bw.Write(Convert.ToInt16(wfx.BlockAlign)); // Block align = bitsPerSample * numChannels / 8
			bw.Write(Convert.ToInt16(wfx.BitsPerSample)); // Sample bits
			bw.Write(new char[4] { 'd', 'a', 't', 'a' });
			bw.Write(sizeOfData);

			// Write the floating point audio as PCM audio (integer) in the stream.
			bw.Write(BinaryUtil.ToPcm16(data, data.Length), 0, sizeOfData);

			// The writer is not disposed, because that would close InnerStream. Rewinding lets
			// readers start at the RIFF header.
			InnerStream.Position = 0;
		}

		/// <summary>
		/// Forwards property.
		/// </summary>
		public override bool CanRead
		{
			get
			{
				return InnerStream != null && InnerStream.CanRead;
			}
		}

		/// <summary>
		///  Forwards property.
		/// </summary>
		public override bool CanSeek
		{
			get
			{
				return InnerStream != null && InnerStream.CanSeek;
			}
		}

		/// <summary>
		/// Forwards property.
		/// </summary>
		public override bool CanWrite
		{
			get
			{
				return InnerStream != null && InnerStream.CanWrite;
			}
		}

		/// <summary>
		/// Forwards property.
		/// </summary>
		public override long Length
		{
			get
			{
				if (InnerStream == null)
				{
					return 0;
				}
				return InnerStream.Length;
			}
		}

		/// <summary>
		/// Forwards property.
		/// </summary>
		public override long Position
		{
			get
			{
				if (InnerStream == null)
				{
					return 0;
				}
				return InnerStream.Position;
			}
			set
			{
				if (InnerStream != null)
				{
					InnerStream.Position = value;
				}
			}
		}

		/// <summary>
		/// Forwards method.
		/// </summary>
		public override void Flush()
		{
			if (InnerStream != null)
			{
				InnerStream.Flush();
			}
		}

		/// <summary>
		/// Forwards method.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (InnerStream != null)
			{
				return InnerStream.Read(buffer, offset, count);
			}
			return 0;
		}

		/// <summary>
		/// Forwards method.
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			if (InnerStream != null)
			{
				return InnerStream.Seek(offset, origin);
			}
			return 0;
		}

		/// <summary>
		/// Forwards method.
		/// </summary>
		public override void SetLength(long value)
		{
			if (InnerStream != null)
			{
				InnerStream.SetLength(value);
			}
		}

		/// <summary>
		/// Forwards method.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (InnerStream != null)
			{
				InnerStream.Write(buffer, offset, count);
			}
		}
	}
}
