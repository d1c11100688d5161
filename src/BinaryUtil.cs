using System;
using System.IO;
using System.Text;

namespace Acoustics
{
	/// <summary>
	/// Byte and range helpers for the card image, names and the preview stream.
	/// </summary>
	internal static class BinaryUtil
	{
		/// <summary>
		/// Keeps value between min and max.
		/// </summary>
		public static float Clamp(float value, float min, float max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>
		/// Keeps value between min and max.
		/// </summary>
		public static int Clamp(int value, int min, int max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>
		/// The text cut to at most length characters; null stays null.
		/// </summary>
		public static string Truncate(string text, int length)
		{
			if (text == null || text.Length <= length)
			{
				return text;
			}
			return text.Substring(0, length);
		}

		/// <summary>
		/// 16-bit little-endian PCM bytes of the first count values, each clamped to [-1, 1].
		/// </summary>
		public static byte[] ToPcm16(float[] data, int count)
		{
			byte[] bytes = new byte[count * 2];
			for (int i = 0; i < count; i++)
			{
				short value = (short)(Clamp(data[i], -1f, 1f) * short.MaxValue);
				bytes[2 * i] = (byte)(value & 255);
				bytes[2 * i + 1] = (byte)((value >> 8) & 255);
			}
			return bytes;
		}

		/// <summary>
		/// 16-bit values as floats in [-1, 1].
		/// </summary>
		public static float[] ToFloats(short[] data)
		{
			float[] values = new float[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				values[i] = data[i] / 32768f;
			}
			return values;
		}

		/// <summary>
		/// Exactly length ASCII bytes of the text, cut or padded with spaces.
		/// </summary>
		public static byte[] ToFixedBytes(string text, int length)
		{
			return Encoding.ASCII.GetBytes(Truncate((text ?? string.Empty).PadRight(length), length));
		}

		/// <summary>
		/// Writes value count times.
		/// </summary>
		public static void Fill(BinaryWriter writer, byte value, int count)
		{
			for (int i = 0; i < count; i++)
			{
				writer.Write(value);
			}
		}

		/// <summary>
		/// Writes value up to the stream position given; nothing when already there or past it.
		/// </summary>
		public static void PadTo(BinaryWriter writer, byte value, long position)
		{
			Fill(writer, value, (int)Math.Max(0, position - writer.BaseStream.Position));
		}

		/// <summary>
		/// The next multiple of alignment at or above value.
		/// </summary>
		public static int AlignUp(int value, int alignment)
		{
			return (value + alignment - 1) / alignment * alignment;
		}

		/// <summary>
		/// Keeps value between 0 and 2^bits - 1.
		/// </summary>
		public static int ClampToBits(int value, int bits)
		{
			return Clamp(value, 0, (1 << bits) - 1);
		}
	}
}
