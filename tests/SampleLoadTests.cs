/*
 * Loads WAV files written by Harness.Wav, either through Zone.TryAddSample on a fresh instrument
 * or by dropping them on the main window's first zone editor. It then checks the resulting
 * sample's frame count, level, loop, loop direction and root note. Each test instance gets its own
 * temporary folder, which Dispose deletes with everything written into it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using a;
using Xunit;

namespace Acoustics.Tests
{
	/// <summary>
	/// WAV samples loaded into a zone, their chunks, rates and root keys.
	/// </summary>
	public class SampleLoadTests : IDisposable
	{
		private readonly string folder = Harness.TempFolder();

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		private Sample Load(string path)
		{
			// A new instrument for each file, so the loaded sample sits at index 0.
			Zone zone = new Instrument().GetPrimaryZone();
			Assert.True(zone.TryAddSample(path));
			return zone.GetSamples()[0];
		}

		[Fact]
		public void DroppedWavLoadsIntoTheZoneAndTheWaveView()
		{
			CardEditorForm form = Harness.Start();
			try
			{
				// The instrument is added before any drop, and the result is read from the form's
				// selected instrument.
				Harness.Get<Button>(form, "bnAdd").PerformClick();
				PatchEditor zone1 = Harness.Get<PatchEditor>(form, "gfSample1");
				// Harness writes the loop as type 0, start 100 and end 900, with unity note 60.
				// The test expects 100 back as GetEnd, 900 as GetFadeLength, and type 0 as
				// Forward.
				Harness.Drop(zone1, Harness.Wav(folder, "Flute.wav", Harness.Tone(440, 44100, 1000), loop: new[] { 0, 100, 900 }, unityNote: 60));

				Sample sample = Harness.Get<Instrument>(form, "selected").GetPrimaryZone().GetSamples()[0];
				Assert.Equal("Flute", Harness.Get<ListBox>(zone1, "sampleListBox").GetItemText(sample));
				Assert.Equal(1000, sample.GetOriginalSamples().Length);
				Assert.Equal(100, sample.GetLoopSettings().GetEnd());
				Assert.Equal(900, sample.GetLoopSettings().GetFadeLength());
				Assert.Equal(Sample.LoopDirection.Forward, sample.GetLoopDirection());
				Assert.Equal(60, sample.GetAmpEnvelope().Note);
				// Assert.Same: the wave view holds the sample's own array, not a copy.
				Assert.Same(sample.GetSamples(), Harness.Get<float[]>(Harness.Get<WaveformView>(zone1, "waveView"), "waveform"));
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Theory]
		[InlineData(8, 1)]
		[InlineData(32, 3)]
		public void EightBitAndFloatFilesLoad(int bits, int tag)
		{
			Sample sample = Load(Harness.Wav(folder, "s.wav", Harness.Tone(440, 44100, 1000), bits: bits, tag: tag));

			Assert.Equal(1000, sample.GetOriginalSamples().Length);
			// The tone peaks at 0.5. 8-bit data resolves only about 1/127, hence the comparison to
			// two decimal places at frame 100.
			Assert.InRange(SampleMath.GetPeak(sample.GetOriginalSamples()), 0.49f, 0.51f);
			Assert.Equal(sample.GetOriginalSamples()[100], Harness.Tone(440, 44100, 1000)[100], 2);
		}

		[Fact]
		public void FilesOtherThanPcmOrFloatWavAreRefused()
		{
			Zone zone = new Instrument().GetPrimaryZone();
			string text = Path.Combine(folder, "text.wav");
			File.WriteAllText(text, "not a sound");

			Assert.False(zone.TryAddSample(text));
			Assert.False(zone.TryAddSample(Harness.Wav(folder, "adpcm.wav", new float[100], tag: 2)));
			Assert.Empty(zone.GetSamples());
		}

		[Fact]
		public void OtherRatesAreResampledTo44100()
		{
			// 1000 frames at 22050 Hz become 2000 at 44100 Hz.
			Sample sample = Load(Harness.Wav(folder, "low.wav", Harness.Tone(441, 22050, 1000), rate: 22050));

			Assert.Equal(2000, sample.GetOriginalSamples().Length);
			int crossings = 0;
			for (int i = 1; i < 2000; i++)
			{
				crossings += sample.GetOriginalSamples()[i - 1] < 0 && sample.GetOriginalSamples()[i] >= 0 ? 1 : 0;
			}
			// 441 Hz over 2000 frames at 44100 Hz: 20 periods.
			Assert.InRange(crossings, 19, 20);
		}

		[Fact]
		public void ChunksSetTheRootKeyAndLoopOnlyWithinTheirRules()
		{
			// The test expects the inst note 72, not the smpl unity note 200. With a type-1 loop,
			// the expected note is 64 and the loop values are 996 and 1000, taken from the
			// 1000-frame length rather than from the file. A type-2 loop gives Backward and keeps
			// the file's 100.
			Sample inst = Load(Harness.Wav(folder, "inst.wav", new float[1000], unityNote: 200, instNote: 72));
			Sample alternating = Load(Harness.Wav(folder, "alt.wav", new float[1000], loop: new[] { 1, 100, 900 }));
			Sample backward = Load(Harness.Wav(folder, "back.wav", new float[1000], loop: new[] { 2, 100, 900 }));

			Assert.Equal(72, inst.GetAmpEnvelope().Note);
			Assert.Equal(64, alternating.GetAmpEnvelope().Note);
			Assert.Equal(996, alternating.GetLoopSettings().GetEnd());
			Assert.Equal(1000, alternating.GetLoopSettings().GetFadeLength());
			Assert.Equal(Sample.LoopDirection.Backward, backward.GetLoopDirection());
			Assert.Equal(100, backward.GetLoopSettings().GetEnd());
		}

		[Fact]
		public void PickedAndDetectedRootKeysStayWithTheSample()
		{
			CardEditorForm form = Harness.Start();
			try
			{
				Harness.Get<Button>(form, "bnAdd").PerformClick();
				PatchEditor zone1 = Harness.Get<PatchEditor>(form, "gfSample1");
				Harness.Drop(zone1, Harness.Wav(folder, "Bass.wav", new float[1000]), Harness.Wav(folder, "Pad Bb2.wav", new float[1000]));
				ListBox list = Harness.Get<ListBox>(zone1, "sampleListBox");
				ComboBox rootKey = Harness.Get<ComboBox>(zone1, "rootKeyComboBox");

				// Combo index 67 holds note 67. Picking it stores the note on sample 0, so coming
				// back to sample 0 after detecting a note on sample 1 shows 67 again.
				list.SelectedIndex = 0;
				rootKey.SelectedIndex = 67;
				list.SelectedIndex = 1;
				Harness.Get<Button>(zone1, "detectKeyButton").PerformClick();
				// Bb2 in the file name gives note 46 and C#4 gives 61; a name with no note gives
				// the same object as GetNote(128).
				Assert.Equal(46, ((Envelope)rootKey.SelectedItem).Note);
				list.SelectedIndex = 0;

				Assert.Equal(67, ((Envelope)rootKey.SelectedItem).Note);
				Zone zone = Harness.Get<Instrument>(form, "selected").GetPrimaryZone();
				Assert.Equal(67, zone.GetSamples()[0].GetAmpEnvelope().Note);
				Assert.Equal(46, zone.GetSamples()[1].GetAmpEnvelope().Note);
				Assert.Same(NoteConverter.GetNote(128), NoteConverter.DetectNote("Bass"));
				Assert.Equal(61, NoteConverter.DetectNote("Keys C#4").Note);
			}
			finally
			{
				Harness.Close(form);
			}
		}
	}
}
