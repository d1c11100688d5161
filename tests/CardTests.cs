/*
 * Drives a started card editor through its private controls and fields via Harness, clicking
 * buttons and setting values as a user would. It then checks the bank, the instrument list, the
 * title and the written image. Each test owns a temporary folder, created with the instance and
 * deleted with it. The Save and Open helpers repeat what those buttons do after their dialogs
 * return, so no dialog opens. CardFile.Load is also called directly, once for each load result.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Acoustics.Tests
{
	/// <summary>
	/// Cards made, saved, opened and sent; instrument editing; load results.
	/// </summary>
	public class CardTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own empty folder.
		/// </summary>
		private readonly string folder = Harness.TempFolder();

		public void Dispose()
		{
			// The recursive delete also removes the WAV and card files the test wrote into the
			// folder.
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Saves as the Save button does once the card has a file.
		/// </summary>
		private static void Save(CardEditorForm form, string path)
		{
			// Setting filePath first gives the card a file, so the Save click writes to this path.
			Harness.Set(form, "filePath", path);
			Harness.Get<Button>(form, "bnSave").PerformClick();
		}

		/// <summary>
		/// Opens as the Open button does once its dialog returned the file.
		/// </summary>
		private static void Open(CardEditorForm form, string path)
		{
			Bank bank = Harness.Get<Bank>(form, "bank");
			// Clearing first makes sure nothing from the form's previous card is left in the bank.
			// Any result other than Success fails the test on the next line.
			bank.Clear();
			Assert.Equal(CardFile.CardLoadResult.Success, CardFile.Load(bank, path));
			Harness.Set(form, "filePath", path);
			// CardFile.Load only fills the bank, so the title and the instrument list are
			// refreshed explicitly afterwards.
			Harness.Call(form, "UpdateTitle");
			Harness.Call(form, "UpdateList");
		}

		private static byte[] Send(CardEditorForm form)
		{
			// The tests write images of 524288 bytes (512 KiB), and WriteBank returns true when it
			// succeeds.
			byte[] image = new byte[524288];
			Assert.True(BankWriter.WriteBank(Harness.Get<Bank>(form, "bank"), image, true));
			return image;
		}

		private static void AddInstrument(CardEditorForm form, string name)
		{
			// Add selects the new instrument, so the text typed into tbName names that instrument.
			// The move tests below rely on the same selection.
			Harness.Get<Button>(form, "bnAdd").PerformClick();
			Harness.Get<TextBox>(form, "tbName").Text = name;
		}

		private static string[] Names(CardEditorForm form)
		{
			ListBox list = Harness.Get<ListBox>(form, "lbCards");
			// GetItemText returns the text the list displays for each item, so the names come back
			// as shown, after any cut to ten characters.
			return list.Items.Cast<object>().Select(list.GetItemText).ToArray();
		}

		[Fact]
		public void SavedCardReopensAsSavedAndSendsTheSameImage()
		{
			string path = Path.Combine(folder, "card" + CardFile.Extension);
			CardEditorForm form = Harness.Start();
			byte[] sent;
			try
			{
				Harness.Get<TextBox>(form, "tbNotes").Text = "Notes";
				Harness.Get<NumericUpDown>(form, "udSlotNum").Value = 7;
				// Instrument i gets play mode i+1, start type i+2 and chorus 10+i. Only the first
				// two get veloMix and two dropped samples, so Inst1 must read back as 2, 3 and 11.
				for (int i = 0; i < 3; i++)
				{
					AddInstrument(form, "Inst" + i);
					Harness.Get<ComboBox>(form, "cbPlayMode").SelectedIndex = i + 1;
					Harness.Get<ComboBox>(form, "cbStartType").SelectedIndex = i + 2;
					Harness.Get<KnobControl>(form, "knChorus").SetValue(10 + i);
					if (i < 2)
					{
						Harness.Get<ComboBox>(form, "cbClass").SelectedItem = VoiceMode.veloMix;
						// A 3000-frame tone at 44100 Hz with the loop 0, 500, 2500. The reopened
						// sample reports 500 as its loop end and 2500 as its fade length.
						Harness.Drop(Harness.Get<PatchEditor>(form, "gfSample1"), Harness.Wav(folder, "a" + i + ".wav", Harness.Tone(220 * (i + 1), 44100, 3000), loop: new[] { 0, 500, 2500 }));
						Harness.Drop(Harness.Get<PatchEditor>(form, "gfSample2"), Harness.Wav(folder, "b" + i + ".wav", Harness.Tone(330, 22050, 2000), rate: 22050));
						Harness.Get<KnobControl>(Harness.Get<PatchEditor>(form, "gfSample2"), "rate1Knob").SetValue(30 + i);
					}
				}
				Save(form, path);
				Assert.Equal(string.Format(App.Localization.StringResources.GetText38(), Harness.Get<string>(form, "title"), Path.GetFileName(path), string.Empty), form.Text);
				// The image is captured before the form closes, so it can later be compared with
				// the image built from the reopened card.
				sent = Send(form);
			}
			finally
			{
				Harness.Close(form);
			}

			// A freshly started form begins empty, so every value checked below must have come
			// from the file.
			form = Harness.Start();
			try
			{
				Open(form, path);

				Assert.Equal(new[] { "Inst0", "Inst1", "Inst2" }, Names(form));
				Assert.Equal("Notes", Harness.Get<TextBox>(form, "tbNotes").Text);
				Assert.Equal(7, Harness.Get<NumericUpDown>(form, "udSlotNum").Value);
				// Selecting index 1 loads Inst1 into the editor controls, where the values from
				// the second loop pass are checked.
				Harness.Get<ListBox>(form, "lbCards").SelectedIndex = 1;
				Assert.Equal("Inst1", Harness.Get<TextBox>(form, "tbName").Text);
				Assert.Equal(VoiceMode.veloMix, Harness.Get<ComboBox>(form, "cbClass").SelectedItem);
				Assert.Equal(2, Harness.Get<ComboBox>(form, "cbPlayMode").SelectedIndex);
				Assert.Equal(3, Harness.Get<ComboBox>(form, "cbStartType").SelectedIndex);
				Assert.Equal(11, Harness.Get<KnobControl>(form, "knChorus").GetValue());
				Assert.Equal(31, Harness.Get<KnobControl>(Harness.Get<PatchEditor>(form, "gfSample2"), "rate1Knob").GetValue());
				Sample sample = Harness.Get<Instrument>(form, "selected").GetPrimaryZone().GetSamples()[0];
				Assert.Equal("a1", sample.Name);
				Assert.Equal(500, sample.GetLoopSettings().GetEnd());
				Assert.Equal(2500, sample.GetLoopSettings().GetFadeLength());
				Assert.Equal(4000, Harness.Get<Instrument>(form, "selected").GetSecondaryZone().GetSamples()[0].GetOriginalSamples().Length);
				// Equal bytes show that the file kept everything that goes into the image.
				Assert.Equal(sent, Send(form));
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Fact]
		public void EachLoadResult()
		{
			string text = Path.Combine(folder, "text" + CardFile.Extension);
			File.WriteAllText(text, "not a card at all");
			Bank big = new Bank();
			// 129 instruments is one more than the 128 the Add button can reach, and Load reports
			// TooBig.
			for (int i = 0; i < 129; i++)
			{
				big.GetInstruments().Add(new Instrument());
			}
			string tooMany = Path.Combine(folder, "big" + CardFile.Extension);
			CardFile.Save(big, tooMany);
			Bank full = new Bank();
			full.GetInstruments().Add(new Instrument());
			// Thirteen samples in a single secondary zone also make Load report TooBig.
			for (int i = 0; i < 13; i++)
			{
				full.GetInstruments()[0].GetSecondaryZone().GetSamples().Add(new Sample());
			}
			string tooFull = Path.Combine(folder, "full" + CardFile.Extension);
			CardFile.Save(full, tooFull);
			Bank named = new Bank();
			named.SetName("AB");
			string badName = Path.Combine(folder, "bad" + CardFile.Extension);
			CardFile.Save(named, badName);
			byte[] bytes = File.ReadAllBytes(badName);
			// The bank name follows the 7-byte mark, the 4-byte version and its length byte.
			bytes[12] = 0xFF;
			// The offsets add up as 7 + 4 + 1 = 12, so A sits at byte 12 and B at byte 13.
			// Overwriting both bytes with 0xFF 0xFE makes Load report BadEncoding.
			bytes[13] = 0xFE;
			File.WriteAllBytes(badName, bytes);
			string cut = Path.Combine(folder, "cut" + CardFile.Extension);
			// Keeping only the first 40 bytes cuts the file short, and Load then throws
			// EndOfStreamException instead of returning a result.
			File.WriteAllBytes(cut, File.ReadAllBytes(tooFull).Take(40).ToArray());

			Assert.Equal(CardFile.CardLoadResult.UnknownFormat, CardFile.Load(new Bank(), text));
			Assert.Equal(CardFile.CardLoadResult.TooBig, CardFile.Load(new Bank(), tooMany));
			Assert.Equal(CardFile.CardLoadResult.TooBig, CardFile.Load(new Bank(), tooFull));
			Assert.Equal(CardFile.CardLoadResult.BadEncoding, CardFile.Load(new Bank(), badName));
			Assert.Throws<EndOfStreamException>(() => CardFile.Load(new Bank(), cut));
		}

		[Fact]
		public void InstrumentsAreAddedMovedAndRemoved()
		{
			CardEditorForm form = Harness.Start();
			try
			{
				AddInstrument(form, "A");
				AddInstrument(form, "B");
				AddInstrument(form, "C");
				// Move up swaps the selected C with B. Selecting A and moving it down then gives C
				// A B, and Remove takes out the selected A.
				Harness.Get<Button>(form, "bnMoveUp").PerformClick();
				Assert.Equal(new[] { "A", "C", "B" }, Names(form));
				Harness.Get<ListBox>(form, "lbCards").SelectedIndex = 0;
				Harness.Get<Button>(form, "bnMoveDown").PerformClick();
				Assert.Equal(new[] { "C", "A", "B" }, Names(form));
				Harness.Get<Button>(form, "bnRemove").PerformClick();
				Assert.Equal(new[] { "C", "B" }, Names(form));
				Assert.Equal(2, Harness.Get<Bank>(form, "bank").GetInstrumentCount());

				// Add stays enabled until the bank is full, and the count below fixes that limit
				// at 128 instruments.
				while (Harness.Get<Button>(form, "bnAdd").Enabled)
				{
					Harness.Get<Button>(form, "bnAdd").PerformClick();
				}
				Assert.Equal(128, Harness.Get<Bank>(form, "bank").GetInstrumentCount());
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Fact]
		public void LongNamesAreCutToTenInTheListAndTheImage()
		{
			CardEditorForm form = Harness.Start();
			try
			{
				AddInstrument(form, "ABCDEFGHIJKL");
				Assert.Equal(new[] { "ABCDEFGHIJ" }, Names(form));
				byte[] image = new byte[524288];
				Assert.True(BankWriter.WriteBank(Harness.Get<Bank>(form, "bank"), image, false));
				// Names are cut to ten characters in the image as well. The first name starts at
				// offset 0x1000 (4096).
				Assert.Equal("ABCDEFGHIJ", System.Text.Encoding.ASCII.GetString(image, 0x1000, 10));
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Fact]
		public void NewEmptiesASavedCard()
		{
			CardEditorForm form = Harness.Start();
			try
			{
				AddInstrument(form, "A");
				// Once an instrument has been added, the unsaved card's title ends with the
				// GetText37 token.
				Assert.EndsWith(App.Localization.StringResources.GetText37(), form.Text);
				string path = Path.Combine(folder, "new" + CardFile.Extension);
				Save(form, path);
				// Saving twice to the same path still leaves a single file, as the final count
				// checks.
				Save(form, path);
				Harness.Get<Button>(form, "bnNew").PerformClick();

				Assert.Empty(Names(form));
				Assert.Equal(string.Empty, Harness.Get<TextBox>(form, "tbName").Text);
				Assert.Null(Harness.Get<PatchEditor>(form, "gfSample1").GetZone());
				// After New, the title shows the GetText36 token where a file name would be.
				Assert.Equal(string.Format(App.Localization.StringResources.GetText38(), Harness.Get<string>(form, "title"), App.Localization.StringResources.GetText36(), string.Empty), form.Text);
				Assert.Single(Directory.GetFiles(folder));
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Fact]
		public void LockedCardOpensReadOnly()
		{
			Bank bank = new Bank();
			// With two instruments the opened list is left with nothing selected, so New changes
			// no selection.
			bank.GetInstruments().Add(new Instrument());
			bank.GetInstruments().Add(new Instrument());
			// A locked card opens with the warning label shown and with saving, naming and adding
			// disabled.
			bank.SetLocked(true);
			string path = Path.Combine(folder, "locked" + CardFile.Extension);
			CardFile.Save(bank, path);
			CardEditorForm form = Harness.Start();
			try
			{
				Open(form, path);

				Assert.True(Harness.Get<Label>(form, "lbImportant").Visible);
				Assert.False(Harness.Get<Button>(form, "bnSave").Enabled);
				Assert.False(Harness.Get<TextBox>(form, "tbName").Enabled);
				Assert.False(Harness.Get<Button>(form, "bnAdd").Enabled);

				// After New the editor is editable again: the warning label is hidden and Save As
				// is enabled.
				Harness.Get<Button>(form, "bnNew").PerformClick();
				AddInstrument(form, "A");
				Assert.Equal(new[] { "A" }, Names(form));
				Assert.False(Harness.Get<Label>(form, "lbImportant").Visible);
				Assert.True(Harness.Get<Button>(form, "bnSaveAs").Enabled);
			}
			finally
			{
				Harness.Close(form);
			}
		}
	}
}
