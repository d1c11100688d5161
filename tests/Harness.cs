using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Acoustics.Tests
{
	/// <summary>
	/// Reaches the controls and handlers of the program's forms, and makes WAV files.
	/// </summary>
	internal static class Harness
	{
		private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		public static T Get<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, Any).GetValue(owner);
		}

		public static void Set(object owner, string name, object value)
		{
			owner.GetType().GetField(name, Any).SetValue(owner, value);
		}

		public static object Call(object owner, string name, params object[] args)
		{
			return owner.GetType().GetMethod(name, Any).Invoke(owner, args);
		}

		/// <summary>
		/// The main window as Program.Main starts it, shown.
		/// </summary>
		public static CardEditorForm Start()
		{
			CardEditorForm form = new CardEditorForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Closes the form without the save question.
		/// </summary>
		public static void Close(CardEditorForm form)
		{
			Set(form, "dirty", false);
			form.Close();
			form.Dispose();
		}

		/// <summary>
		/// Drops the files on a zone tab's sample list.
		/// </summary>
		public static void Drop(PatchEditor editor, params string[] files)
		{
			DataObject data = new DataObject(DataFormats.FileDrop, files);
			Call(editor, "OnSampleDragDrop", Get<ListBox>(editor, "sampleListBox"), new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
		}

		/// <summary>
		/// A temporary folder for one test.
		/// </summary>
		public static string TempFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "acoustics-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// A sine wave of frames frames.
		/// </summary>
		public static float[] Tone(double frequency, int rate, int frames)
		{
			float[] data = new float[frames];
			for (int i = 0; i < frames; i++)
			{
				data[i] = (float)(0.5 * Math.Sin(2 * Math.PI * frequency * i / rate));
			}
			return data;
		}

		/// <summary>
		/// Writes a mono WAV file: format tag 1 (8 or 16 bits) or 3 (32-bit float), with an
		/// optional smpl chunk (unity note and one loop) and inst chunk (unshifted note).
		/// </summary>
		public static string Wav(string folder, string name, float[] data, int rate = 44100, int bits = 16, int tag = 1, int[] loop = null, int unityNote = 0, int instNote = 0)
		{
			string path = Path.Combine(folder, name);
			using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
			{
				MemoryStream body = new MemoryStream();
				BinaryWriter chunks = new BinaryWriter(body);
				chunks.Write(Encoding.ASCII.GetBytes("fmt "));
				chunks.Write(16);
				chunks.Write((short)tag);
				chunks.Write((short)1);
				chunks.Write(rate);
				chunks.Write(rate * bits / 8);
				chunks.Write((short)(bits / 8));
				chunks.Write((short)bits);
				if (loop != null || unityNote != 0)
				{
					chunks.Write(Encoding.ASCII.GetBytes("smpl"));
					chunks.Write(36 + 24);
					foreach (int value in new int[] { 0, 0, 1000000000 / rate, unityNote, 0, 0, 0, 1, 0 })
					{
						chunks.Write(value);
					}
					foreach (int value in new int[] { 0, loop == null ? 0 : loop[0], loop == null ? 0 : loop[1], loop == null ? 0 : loop[2], 0, 0 })
					{
						chunks.Write(value);
					}
				}
				if (instNote != 0)
				{
					chunks.Write(Encoding.ASCII.GetBytes("inst"));
					chunks.Write(8);
					chunks.Write(new byte[] { (byte)instNote, 0, 0, 0, 127, 1, 127, 0 });
				}
				chunks.Write(Encoding.ASCII.GetBytes("data"));
				chunks.Write(data.Length * bits / 8);
				foreach (float value in data)
				{
					if (tag == 3)
					{
						chunks.Write(value);
					}
					else if (bits == 8)
					{
						chunks.Write((byte)(128 + value * 127));
					}
					else
					{
						chunks.Write((short)(value * 32767));
					}
				}
				writer.Write(Encoding.ASCII.GetBytes("RIFF"));
				writer.Write((int)body.Length + 4);
				writer.Write(Encoding.ASCII.GetBytes("WAVE"));
				writer.Write(body.ToArray());
			}
			return path;
		}
	}
}
