/*
 * Writes a bank to a binary file and reads one back in the same field order: a tag and format
 * version, the bank's texts and flags, then for each instrument its settings and two zones, and
 * for each zone its key-range values and its samples with their settings, note numbers and
 * original data. Fields carry no tags, so ReadZone and Load must read exactly what Save and
 * WriteZone write, in the same order and types. Load adds to the bank passed in as it goes, so a
 * rejected file can leave the bank partly filled.
 */
using System.IO;
using System.Text;
using a;

namespace Acoustics
{
	/// <summary>
	/// The editor's card file: a header, the bank's values, then each instrument with its two
	/// zones and their samples, original sample data included.
	/// </summary>
	public static class CardFile
	{
		/// <summary>
		/// The extension of card files.
		/// </summary>
		public const string Extension = ".card";

		/// <summary>
		/// Save writes these bytes followed by FormatVersion as a 4-byte int, and Load reads both
		/// as one block of Magic.Length + 4 bytes.
		/// </summary>
		private static readonly byte[] Magic = Encoding.ASCII.GetBytes("ACSCARD");

		private const int FormatVersion = 1;

		/// <summary>
		/// UnknownFormat is a wrong tag or version, BadEncoding a string that is not valid UTF-8,
		/// and TooBig more than 128 instruments or more than 12 samples in a zone.
		/// </summary>
		public enum CardLoadResult
		{
			Success,
			BadEncoding,
			UnknownFormat,
			TooBig
		}

		/// <summary>
		/// Writes the bank to the file at path.
		/// </summary>
		public static void Save(Bank bank, string path)
		{
			// No byte order mark is written; each string goes out length-prefixed in UTF-8.
			using (BinaryWriter writer = new BinaryWriter(File.Create(path), new UTF8Encoding(false)))
			{
				writer.Write(Magic);
				writer.Write(FormatVersion);
				writer.Write(bank.GetName());
				writer.Write(bank.GetSlotNumber());
				writer.Write(bank.GetVersion());
				writer.Write(bank.GetSignature());
				writer.Write(bank.IsLocked());
				writer.Write(bank.UsesStoredLayout());
				writer.Write(bank.IsDetached());
				writer.Write(bank.GetInstrumentCount());
				foreach (Instrument instrument in bank.GetInstruments())
				{
					writer.Write(instrument.Name);
					writer.Write(instrument.GetProgram());
					writer.Write((int)instrument.GetGroup());
					writer.Write(instrument.GetSustain());
					writer.Write(instrument.GetReverb());
					writer.Write(instrument.GetChorus());
					writer.Write(instrument.GetVoices());
					writer.Write(instrument.GetCutoff());
					WriteZone(writer, instrument.GetPrimaryZone());
					WriteZone(writer, instrument.GetSecondaryZone());
				}
			}
		}

		private static void WriteZone(BinaryWriter writer, Zone zone)
		{
			ProfileBuilder range = zone.GetKeyRange();
			writer.Write(zone.GetEnabled());
			writer.Write((int)zone.GetTrigger());
			// These nine values must stay in the order ReadZone assigns them.
			foreach (int value in new int[] { range.Level1, range.Rate1, range.Level2, range.Rate2, range.Level3, range.Rate3, range.Level4, range.Rate4, range.Curve })
			{
				writer.Write(value);
			}
			writer.Write(zone.GetSamples().Count);
			foreach (Sample sample in zone.GetSamples())
			{
				writer.Write(sample.Name);
				// A null path is stored as an empty string, which ReadZone turns back into null.
				writer.Write(sample.GetFilePath() ?? string.Empty);
				writer.Write(sample.GetRootKey());
				writer.Write(sample.GetLoopSettings().GetStart());
				writer.Write(sample.GetLoopSettings().GetEnd());
				writer.Write(sample.GetLoopSettings().GetFadeLength());
				writer.Write(sample.IsLoopEnabled());
				writer.Write(sample.GetPlayCount());
				writer.Write((int)sample.GetLoopDirection());
				// Each envelope is stored as its one-byte note number, 0 to 128, and read back
				// through NoteConverter.GetNote.
				writer.Write(sample.GetAmpEnvelope().Id);
				writer.Write(sample.GetFilterEnvelope().Id);
				writer.Write(sample.GetSampleStart());
				writer.Write(sample.GetBlockSize());
				writer.Write(sample.GetDecay());
				writer.Write(sample.volume);
				writer.Write(sample.loopPoint.GetIndex());
				writer.Write((int)sample.loopPoint.GetKind());
				writer.Write(sample.IsNormalized());
				float[] data = sample.GetOriginalSamples();
				// -1 marks a sample with no original data, so it stays apart from an empty array,
				// which is written as length 0.
				writer.Write(data == null ? -1 : data.Length);
				foreach (float value in data ?? new float[0])
				{
					writer.Write(value);
				}
			}
		}

		/// <summary>
		/// Reads the file at path into the bank, which the caller has cleared. Faults other than
		/// the results named throw.
		/// </summary>
		public static CardLoadResult Load(Bank bank, string path)
		{
			// The encoder throws on invalid UTF-8 bytes, and the catch below turns that into
			// BadEncoding.
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path), new UTF8Encoding(false, true)))
			{
				// A file shorter than the tag and version returns fewer bytes, which also counts
				// as UnknownFormat.
				byte[] magic = reader.ReadBytes(Magic.Length + 4);
				if (magic.Length < Magic.Length + 4 || Encoding.ASCII.GetString(magic, 0, Magic.Length) != Encoding.ASCII.GetString(Magic) || System.BitConverter.ToInt32(magic, Magic.Length) != FormatVersion)
				{
					return CardLoadResult.UnknownFormat;
				}
				try
				{
					bank.SetName(reader.ReadString());
					bank.SetSlotNumber(reader.ReadInt32());
					bank.SetVersion(reader.ReadString());
					bank.SetSignature(reader.ReadString());
					bank.SetLocked(reader.ReadBoolean());
					bank.SetStoredLayout(reader.ReadBoolean());
					bank.SetDetached(reader.ReadBoolean());
					int count = reader.ReadInt32();
					// The bank's name, slot number, texts and flags are already set when this
					// returns; a negative count reads no instruments.
					if (count > 128)
					{
						return CardLoadResult.TooBig;
					}
					for (int i = 0; i < count; i++)
					{
						Instrument instrument = new Instrument();
						instrument.Name = reader.ReadString();
						instrument.SetProgram(reader.ReadInt32());
						instrument.SetGroup((VoiceMode)reader.ReadInt32());
						instrument.SetSustain(reader.ReadInt32());
						instrument.SetReverb(reader.ReadInt32());
						instrument.SetChorus(reader.ReadInt32());
						instrument.SetVoices(reader.ReadInt32());
						instrument.SetCutoff(reader.ReadInt32());
						// A failing zone drops only this instrument; instruments read before it
						// stay in the bank.
						if (!ReadZone(reader, instrument.GetPrimaryZone()) || !ReadZone(reader, instrument.GetSecondaryZone()))
						{
							return CardLoadResult.TooBig;
						}
						bank.GetInstruments().Add(instrument);
					}
				}
				catch (DecoderFallbackException)
				{
					return CardLoadResult.BadEncoding;
				}
			}
			// Reached only after every instrument is read; a file that ends early throws from the
			// reader instead.
			return CardLoadResult.Success;
		}

		/// <summary>
		/// Reads a zone into the given one; false when it holds more than 12 samples.
		/// </summary>
		private static bool ReadZone(BinaryReader reader, Zone zone)
		{
			ProfileBuilder range = zone.GetKeyRange();
			zone.SetEnabled(reader.ReadBoolean());
			zone.SetTrigger((Polarity)reader.ReadInt32());
			range.Level1 = reader.ReadInt32();
			range.Rate1 = reader.ReadInt32();
			range.Level2 = reader.ReadInt32();
			range.Rate2 = reader.ReadInt32();
			range.Level3 = reader.ReadInt32();
			range.Rate3 = reader.ReadInt32();
			range.Level4 = reader.ReadInt32();
			range.Rate4 = reader.ReadInt32();
			range.Curve = reader.ReadInt32();
			int count = reader.ReadInt32();
			// Values read before the count stay in the zone, and no samples are added.
			if (count > 12)
			{
				return false;
			}
			for (int i = 0; i < count; i++)
			{
				Sample sample = new Sample();
				sample.Name = reader.ReadString();
				string filePath = reader.ReadString();
				// An empty path becomes null, mirroring WriteZone.
				sample.SetFilePath(filePath.Length > 0 ? filePath : null);
				sample.SetRootKey(reader.ReadInt32());
				sample.SetLoopSettings(new Sample.LoopSettings(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()));
				sample.SetLoopEnabled(reader.ReadBoolean());
				sample.SetPlayCount(reader.ReadInt32());
				sample.SetLoopDirection((Sample.LoopDirection)reader.ReadInt32());
				sample.SetAmpEnvelope(NoteConverter.GetNote(reader.ReadByte()));
				sample.SetFilterEnvelope(NoteConverter.GetNote(reader.ReadByte()));
				sample.SetSampleStart(reader.ReadInt32());
				sample.SetBlockSize(reader.ReadInt32());
				sample.SetDecay(reader.ReadSingle());
				sample.volume = reader.ReadSingle();
				sample.loopPoint.SetIndex(reader.ReadInt32());
				sample.loopPoint.SetKind((Sample.LoopMode)reader.ReadInt32());
				sample.SetNormalize(reader.ReadBoolean());
				int length = reader.ReadInt32();
				// With -1 no array is set, so the sample keeps whatever original data it was
				// created with.
				if (length >= 0)
				{
					float[] data = new float[length];
					for (int j = 0; j < length; j++)
					{
						data[j] = reader.ReadSingle();
					}
					sample.SetOriginalSamples(data);
				}
				zone.GetSamples().Add(sample);
			}
			return true;
		}
	}
}
