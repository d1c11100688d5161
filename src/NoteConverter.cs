using System.Text.RegularExpressions;
using App.Localization;

namespace a
{
	/// <summary>
	/// The notes by number: 0 to 127 are C-1 to G9 (60 is C4), 128 is no note.
	/// </summary>
	public static class NoteConverter
	{
		private static readonly string[] pitchNames = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };

		private static readonly Envelope[] notes = CreateNotes();

		private static Envelope[] CreateNotes()
		{
			Envelope[] list = new Envelope[129];
			for (int i = 0; i < 128; i++)
			{
				list[i] = new Envelope((byte)i, pitchNames[i % 12] + (i / 12 - 1));
			}
			list[128] = new Envelope(128, StringResources.GetText13());
			return list;
		}

		/// <summary>
		/// The note for a number from 0 to 128.
		/// </summary>
		public static Envelope GetNote(int number)
		{
			return notes[number];
		}

		/// <summary>
		/// All notes in number order, the index being the number.
		/// </summary>
		public static Envelope[] GetNoteNames()
		{
			return notes;
		}

		/// <summary>
		/// The last note named in the text, such as C4, F#2 or Bb-1; no note when none is named.
		/// </summary>
		public static Envelope DetectNote(string text)
		{
			MatchCollection matches = Regex.Matches(text ?? string.Empty, "([A-G])(#|b)?(-1|[0-9])");
			if (matches.Count == 0)
			{
				return notes[128];
			}
			Match match = matches[matches.Count - 1];
			int number = System.Array.IndexOf(pitchNames, match.Groups[1].Value) + (int.Parse(match.Groups[3].Value) + 1) * 12;
			number += match.Groups[2].Value == "#" ? 1 : (match.Groups[2].Value == "b" ? -1 : 0);
			return notes[System.Math.Max(0, System.Math.Min(127, number))];
		}
	}
}
