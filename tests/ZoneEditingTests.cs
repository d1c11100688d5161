/*
 * Each test starts its own main window with one instrument and a 20000-frame tone dropped into the
 * first zone. Dispose then closes the window and deletes the folder. Tests set knobs, check boxes
 * and spin boxes as the user would. They check the result in the sample or instrument, in the wave
 * view, in labels, or at fixed offsets of a plain image from BankWriter.WriteBank. The preview
 * tests read the WAV that the form hands to its SoundPlayer.
 */
using System;
using System.IO;
using System.Media;
using System.Windows.Forms;
using Xunit;

namespace Acoustics.Tests
{
	/// <summary>
	/// The zone tab's knobs, loop boxes and wave view, the card window's knobs, the
	/// memory label and the preview.
	/// </summary>
	public class ZoneEditingTests : IDisposable
	{
		private readonly string folder = Harness.TempFolder();
		private readonly CardEditorForm form = Harness.Start();
		private readonly PatchEditor zone1;

		public ZoneEditingTests()
		{
			Harness.Get<Button>(form, "bnAdd").PerformClick();
			zone1 = Harness.Get<PatchEditor>(form, "gfSample1");
			// The loop is written as type 0, with 4000 read back as GetEnd and 16000 as
			// GetFadeLength.
			Harness.Drop(zone1, Harness.Wav(folder, "tone.wav", Harness.Tone(440, 44100, 20000), loop: new[] { 0, 4000, 16000 }));
		}

		public void Dispose()
		{
			Harness.Close(form);
			Directory.Delete(folder, true);
		}

		private Instrument Selected()
		{
			return Harness.Get<Instrument>(form, "selected");
		}

		/// <summary>
		/// Written without interleaving, so byte offsets can be read directly.
		/// </summary>
		private byte[] Image()
		{
			Bank bank = Harness.Get<Bank>(form, "bank");
			byte[] image = new byte[0x80000];
			Assert.True(BankWriter.WriteBank(bank, image, false));
			return image;
		}

		[Fact]
		public void EnvelopeKnobsChangeTheDrawnEnvelopeAndTheImage()
		{
			WaveformView view = Harness.Get<WaveformView>(zone1, "waveView");
			// Pressing the mouse on the wave view turns fill on and gives the view an envelope
			// array. Knob changes then replace that array with one of another length.
			Harness.Call(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
			float[] before = Harness.Get<float[]>(view, "envelope");
			Assert.NotNull(before);
			Assert.True(view.FillEnabled);

			Harness.Get<KnobControl>(zone1, "rate1Knob").SetValue(40);
			Harness.Get<KnobControl>(zone1, "level1Knob").SetValue(100);

			float[] after = Harness.Get<float[]>(view, "envelope");
			Assert.NotEqual(before.Length, after.Length);
			Assert.Equal(40, Selected().GetPrimaryZone().GetKeyRange().Rate1);
			byte[] image = Image();
			// The first instrument's record: name and six bytes, 11 filter bytes and 12 sample refs,
			// then rate1 and the inverted level1.
			Assert.Equal(40, image[0x1000 + 39]);
			// Level 100 is stored inverted: 127 - 100 = 27.
			Assert.Equal(127 - 100, image[0x1000 + 40]);

			Harness.Call(view, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
			Assert.False(view.FillEnabled);
		}

		[Fact]
		public void KnobsShowTheirFormattedValue()
		{
			KnobControl level = Harness.Get<KnobControl>(zone1, "level1Knob");
			level.SetValue(127);
			Harness.Call(level, "OnMouseEnter", EventArgs.Empty);
			// Level 127 is shown as GetText141 formatted with 0.
			Assert.Equal(string.Format(App.Localization.StringResources.GetText141(), 0f), Harness.Get<ToolTip>(level, "toolTip").GetToolTip(level));

			KnobControl attack = Harness.Get<KnobControl>(zone1, "rate2Knob");
			attack.SetValue(10);
			Harness.Call(attack, "OnMouseEnter", EventArgs.Empty);
			Assert.Equal(string.Format(App.Localization.StringResources.GetText142(), 2742f / 44100f), Harness.Get<ToolTip>(attack, "toolTip").GetToolTip(attack));
		}

		[Fact]
		public void LinkedLoopEndMovesTheFade()
		{
			Sample sample = Selected().GetPrimaryZone().GetSamples()[0];
			// Linked, one step up on the end, from 4000 to 4001, moves the fade from 16000 to
			// 16001 and the fade box shows it, and the end turns green. Unlinked, the end goes
			// back to 4000 alone and turns red.
			Harness.Get<CheckBox>(zone1, "linkCheckBox").Checked = true;
			NumericUpDown end = Harness.Get<NumericUpDown>(zone1, "endUpDown");
			// The arrows are clicked without focusing the box, as a mouse click on them does.
			end.UpButton();
			Assert.Equal(4001, sample.GetLoopSettings().GetEnd());
			Assert.Equal(16001, sample.GetLoopSettings().GetFadeLength());
			Assert.Equal(16001, Harness.Get<NumericUpDown>(zone1, "fadeUpDown").Value);
			Assert.Equal(System.Drawing.Color.Green, end.ForeColor);

			Harness.Get<CheckBox>(zone1, "linkCheckBox").Checked = false;
			end.DownButton();
			Assert.Equal(4000, sample.GetLoopSettings().GetEnd());
			Assert.Equal(16001, sample.GetLoopSettings().GetFadeLength());
			Assert.Equal(System.Drawing.Color.Red, end.ForeColor);
		}

		[Fact]
		public void SampleSettingsReachTheSampleTable()
		{
			Harness.Get<CheckBox>(zone1, "loopCheckBox").Checked = false;
			Harness.Get<ComboBox>(zone1, "loopDirectionComboBox").SelectedIndex = 1;
			// Start -10 is stored as -10 + 64 = 54 at byte 7, and block size 20 at byte 9. Loop
			// off and Backward (index 1) set both top bits, 0xC0, of byte 2.
			Harness.Get<KnobControl>(zone1, "sampleStartKnob").SetValue(-10);
			Harness.Get<KnobControl>(zone1, "blockSizeKnob").SetValue(20);

			Sample sample = Selected().GetPrimaryZone().GetSamples()[0];
			Assert.False(sample.IsLoopEnabled());
			Assert.Equal(Sample.LoopDirection.Backward, sample.GetLoopDirection());
			byte[] image = Image();
			// Table row 0 at 256: a 24-bit entry whose top byte holds the loop-off and direction
			// bits, two lengths, then sample start + 64, root note - 5 and block size.
			Assert.Equal(0xC0, image[256 + 2] & 0xC0);
			Assert.Equal(54, image[256 + 7]);
			Assert.Equal(20, image[256 + 9]);
		}

		[Fact]
		public void CardKnobsChangeTheInstrument()
		{
			Harness.Get<KnobControl>(form, "knChorus").SetValue(20);
			Harness.Get<KnobControl>(form, "knReverb").SetValue(30);

			Assert.Equal(20, Selected().GetChorus());
			Assert.Equal(30, Selected().GetReverb());
			byte[] image = Image();
			// Reverb 30 is stored inverted at byte 12 as 127 - 30 = 97; chorus 20 goes unchanged
			// to byte 13.
			Assert.Equal(127 - 30, image[0x1000 + 12]);
			Assert.Equal(20, image[0x1000 + 13]);
		}

		[Fact]
		public void MemoryLabelCountsTheSampleBytes()
		{
			// 12288 plus 20000 frames; adding and selecting a 500-frame sample raises it to 20500
			// frames.
			Assert.Equal((12288 + 20000).ToString(), Harness.Get<Label>(form, "lbUsed").Text);
			Harness.Drop(zone1, Harness.Wav(folder, "short.wav", new float[500]));
			Harness.Get<ListBox>(zone1, "sampleListBox").SelectedIndex = 1;
			Assert.Equal((12288 + 20000 + 500).ToString(), Harness.Get<Label>(form, "lbUsed").Text);
		}

		[Fact]
		public void AnEmptyZoneLeavesTheLastSampleAlone()
		{
			Sample sample = Selected().GetPrimaryZone().GetSamples()[0];
			// After a second instrument is added, zone1 no longer has the old sample selected, so
			// the block-size knob must not reach it and its 64 stays.
			Harness.Get<Button>(form, "bnAdd").PerformClick();
			Assert.NotSame(sample, Harness.Get<Sample>(zone1, "selectedEntry"));

			Harness.Get<KnobControl>(zone1, "blockSizeKnob").SetValue(20);
			Assert.Equal(64, sample.GetBlockSize());
		}

		[Fact]
		public void WaveViewRedrawsWhenResized()
		{
			WaveformView view = Harness.Get<WaveformView>(zone1, "waveView");
			int paints = 0;
			// Update first paints whatever is pending, so only the redraw after the resize is
			// counted.
			view.Update();
			view.Paint += (sender, e) => paints++;
			view.Height -= 20;
			view.Update();
			Assert.NotEqual(0, paints);

			// A single value has no line to draw, at any size.
			view.SetWaveform(new float[] { 0.5f });
			view.Height += 20;
		}

		private static byte[] Previewed(CardEditorForm form, out short peak)
		{
			// Presses Preview, copies the WAV out of the MemoryStream inside the player's stream,
			// and scans the 16-bit samples from byte 44 on for the largest magnitude.
			Harness.Get<Button>(form, "bnPreview").PerformClick();
			// Mono's player reads the stream on a thread of its own, so its bytes are taken
			// without touching its position.
			WaveStream stream = (WaveStream)Harness.Get<SoundPlayer>(form, "player").Stream;
			byte[] wav = ((MemoryStream)stream.InnerStream).ToArray();
			peak = 0;
			for (int i = 44; i + 1 < wav.Length; i += 2)
			{
				peak = Math.Max(peak, Math.Abs(BitConverter.ToInt16(wav, i)));
			}
			return wav;
		}

		[Fact]
		public void PreviewPlaysTheMixAt48kHz()
		{
			short peak;
			byte[] wav = Previewed(form, out peak);

			// Header fields: format tag 1 at offset 20, one channel at 22, rate 48000 at 24, 16
			// bits at 34, and the data byte count at 40.
			Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
			Assert.Equal(1, BitConverter.ToInt16(wav, 20));
			Assert.Equal(1, BitConverter.ToInt16(wav, 22));
			Assert.Equal(48000, BitConverter.ToInt32(wav, 24));
			Assert.Equal(16, BitConverter.ToInt16(wav, 34));
			// The frame count is (20000 × 2 + 5000) × 160 / 147, the ratio of 48000 to 44100;
			// integer division makes it 48979.
			Assert.Equal((20000 * 2 + 5000) * 160 / 147, BitConverter.ToInt32(wav, 40) / 2);
			// The tone of peak 0.5 is scaled by its own peak, so the mix peaks near 0.25.
			Assert.InRange(peak, 0.23 * 32767, 0.27 * 32767);
		}

		[Fact]
		public void PreviewNormalizesTwoFullScaleZones()
		{
			// Doubling the tone of peak 0.5 gives peak 1.0, written as 32-bit float.
			float[] loud = Harness.Tone(440, 44100, 20000);
			for (int i = 0; i < loud.Length; i++)
			{
				loud[i] *= 2f;
			}
			Harness.Drop(zone1, Harness.Wav(folder, "loud1.wav", loud, tag: 3, bits: 32));
			Harness.Get<ListBox>(zone1, "sampleListBox").SelectedIndex = 1;
			Harness.Get<ComboBox>(form, "cbClass").SelectedItem = VoiceMode.dual;
			PatchEditor zone2 = Harness.Get<PatchEditor>(form, "gfSample2");
			Harness.Drop(zone2, Harness.Wav(folder, "loud2.wav", loud, tag: 3, bits: 32));

			short peak;
			// -0.1 dB is 10^(-0.1/20) ≈ 0.989 of full scale, inside the range 0.985 to 0.99.
			Previewed(form, out peak);
			// Two full-scale zones sum to 2, which is brought down to -0.1 dB.
			Assert.InRange(peak, 0.985 * 32767, 0.99 * 32767);
		}
	}
}
