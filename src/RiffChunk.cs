using System;
using System.Collections.Generic;

namespace a
{
	/// <summary>
	/// A chunk of a RIFF file, known by its four-character id.
	/// </summary>
	public class RiffChunk
	{
		private readonly string id;

		public RiffChunk(string id)
		{
			this.id = id;
		}

		/// <summary>
		/// The chunk id.
		/// </summary>
		public string GetId(){return id;}
	}

	/// <summary>
	/// The sampler chunk: the unity note and the sample loops.
	/// </summary>
	public class SamplerChunk : RiffChunk
	{
		public const string ChunkId = "smpl";

		private readonly int unityNote;

		private readonly List<SampleLoop> loops = new List<SampleLoop>();

		/// <summary>
		/// Reads the chunk body: nine 32-bit fields, the eighth the loop count, then 24 bytes a
		/// loop.
		/// </summary>
		public SamplerChunk(byte[] body) : base(ChunkId)
		{
			unityNote = BitConverter.ToInt32(body, 12);
			int count = BitConverter.ToInt32(body, 28);
			for (int i = 0; i < count && 36 + i * 24 + 24 <= body.Length; i++)
			{
				int offset = 36 + i * 24;
				loops.Add(new SampleLoop(BitConverter.ToInt32(body, offset + 4), BitConverter.ToInt32(body, offset + 8), BitConverter.ToInt32(body, offset + 12)));
			}
		}

		/// <summary>
		/// The MIDI unity note.
		/// </summary>
		public int GetUnityNote(){return unityNote;}

		/// <summary>
		/// The loops, in file order.
		/// </summary>
		public List<SampleLoop> GetLoops(){return loops;}
	}

	/// <summary>
	/// One loop of a sampler chunk.
	/// </summary>
	public class SampleLoop
	{
		private readonly int type;

		private readonly int start;

		private readonly int end;

		public SampleLoop(int type, int start, int end)
		{
			this.type = type;
			this.start = start;
			this.end = end;
		}

		/// <summary>
		/// The loop type: 0 forward, 1 alternating, 2 backward.
		/// </summary>
		public int GetLoopType(){return type;}

		/// <summary>
		/// The first frame of the loop.
		/// </summary>
		public int GetStart(){return start;}

		/// <summary>
		/// The last frame of the loop.
		/// </summary>
		public int GetEnd(){return end;}
	}

	/// <summary>
	/// The instrument chunk: the unshifted note.
	/// </summary>
	public class InstrumentChunk : RiffChunk
	{
		public const string ChunkId = "inst";

		private readonly byte unshiftedNote;

		public InstrumentChunk(byte[] body) : base(ChunkId)
		{
			unshiftedNote = body[0];
		}

		/// <summary>
		/// The unshifted note.
		/// </summary>
		public byte GetUnshiftedNote(){return unshiftedNote;}
	}
}
