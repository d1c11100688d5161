/*
 * Drives the transfer through the main window. ACOUSTICS_USB points the program at a temporary
 * folder whose subfolders it lists as devices, so creating or deleting a subfolder plugs or
 * unplugs one. A send leaves data.bin and commands.log in the device's folder, and data.bin is
 * compared with an image that BankWriter.WriteBank builds from the form's bank. Other tests build
 * a bank in code to check section addresses, an oversized sample and Sample.GetFilteredCopy. The
 * variable is process-wide, so it is set before each form starts and cleared in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Acoustics.Tests
{
	/// <summary>
	/// The device list, the transfer to the synthesizer stand-in, the card image and the
	/// filter BankWriter runs the samples through.
	/// </summary>
	public class SendTests : IDisposable
	{
		private readonly string usb = Harness.TempFolder();
		private readonly string folder = Harness.TempFolder();

		public SendTests()
		{
			Environment.SetEnvironmentVariable("ACOUSTICS_USB", usb);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("ACOUSTICS_USB", null);
			Directory.Delete(usb, true);
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Pumps the message loop every 10 ms for at most 10 s so the form's handlers can run on
		/// this thread. It returns the last check, so a success right at the deadline still counts.
		/// </summary>
		private static bool WaitFor(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < 10000)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return done();
		}

		private CardEditorForm StartWithInstrument()
		{
			CardEditorForm form = Harness.Start();
			Harness.Get<Button>(form, "bnAdd").PerformClick();
			// Only the first of the dropped samples is selected; each is rendered when it is added.
			Harness.Drop(Harness.Get<PatchEditor>(form, "gfSample1"), Harness.Wav(folder, "tone.wav", Harness.Tone(440, 44100, 30000)),
				Harness.Wav(folder, "fast.wav", Harness.Tone(440, 48000, 14400), rate: 48000), Harness.Wav(folder, "bytes.wav", Harness.Tone(220, 44100, 17640), bits: 8));
			return form;
		}

		[Fact]
		public void DeviceListFollowsPluggingAndSendDeliversTheImage()
		{
			CardEditorForm form = StartWithInstrument();
			try
			{
				ComboBox devices = Harness.Get<ComboBox>(form, "cbDevices");
				Button send = Harness.Get<Button>(form, "bnSend");
				Assert.Empty(devices.Items);
				Assert.False(send.Enabled);
				// 12288 plus each sample's frames at 44100 Hz: 30000, then 14400 × 44100 / 48000 =
				// 13230, then 17640 for the 8-bit file.
				Assert.Equal((12288 + 30000 + 13230 + 17640).ToString(), Harness.Get<Label>(form, "lbUsed").Text);
				string device = Path.Combine(usb, "0483-a2a1-0001");
				Directory.CreateDirectory(device);
				// Nothing here asks for a refresh, so the test polls until the list shows the new
				// folder.
				Assert.True(WaitFor(() => devices.Items.Count == 1 && send.Enabled));

				send.PerformClick();
				// Send stays disabled while the transfer runs and is enabled again when it ends.
				Assert.False(send.Enabled);
				Assert.True(WaitFor(() => send.Enabled));

				byte[] image = new byte[524288];
				// true builds the interleaved image, which data.bin must match byte for byte.
				Assert.True(BankWriter.WriteBank(Harness.Get<Bank>(form, "bank"), image, true));
				Assert.Equal(image, File.ReadAllBytes(Path.Combine(device, "data.bin")));
				string[] commands = File.ReadAllLines(Path.Combine(device, "commands.log"));
				Assert.Equal(2, commands.Length);
				Assert.Contains("request=2", commands[0]);
				Assert.Contains("request=3", commands[1]);
				Assert.Equal(100, Harness.Get<ProgressBar>(form, "pbSend").Value);
				Assert.StartsWith(App.Localization.StringResources.GetText22(), Harness.Get<Label>(form, "lbTimer").Text);

				Directory.Delete(device, true);
				Assert.True(WaitFor(() => devices.Items.Count == 0 && !send.Enabled));
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Fact]
		public void SendGoesToTheDeviceChosenInTheList()
		{
			Directory.CreateDirectory(Path.Combine(usb, "0483-a2a1-0001"));
			Directory.CreateDirectory(Path.Combine(usb, "0483-a2a1-0002"));
			CardEditorForm form = StartWithInstrument();
			try
			{
				Button send = Harness.Get<Button>(form, "bnSend");
				// Index 1 is the folder ending in 0002, and only that folder must receive
				// data.bin.
				Harness.Get<ComboBox>(form, "cbDevices").SelectedIndex = 1;
				send.PerformClick();
				Assert.True(WaitFor(() => send.Enabled));

				Assert.True(File.Exists(Path.Combine(usb, "0483-a2a1-0002", "data.bin")));
				Assert.False(File.Exists(Path.Combine(usb, "0483-a2a1-0001", "data.bin")));
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Fact]
		public void TransferToAGoneDeviceShowsTheFailure()
		{
			Directory.CreateDirectory(Path.Combine(usb, "0483-a2a1-0002"));
			CardEditorForm form = StartWithInstrument();
			try
			{
				Button send = Harness.Get<Button>(form, "bnSend");
				Assert.True(send.Enabled);
				// The folder is removed after the list has shown it, so Send is still enabled when
				// clicked and the transfer itself fails.
				Directory.Delete(Path.Combine(usb, "0483-a2a1-0002"));
				send.PerformClick();

				Assert.True(WaitFor(() => Harness.Get<Label>(form, "lbTimer").Text.Length > 0));
				Assert.Equal(App.Localization.StringResources.GetText25(), Harness.Get<Label>(form, "lbTimer").Text);
			}
			finally
			{
				Harness.Close(form);
			}
		}

		[Fact]
		public void ImageSectionsLieAtTheirAddresses()
		{
			Bank bank = new Bank();
			bank.SetName("Card");
			Instrument instrument = new Instrument();
			instrument.Name = "Piano";
			Zone zone = instrument.GetPrimaryZone();
			Assert.True(zone.TryAddSample(Harness.Wav(folder, "s.wav", Harness.Tone(440, 44100, 1000))));
			zone.GetSamples()[0].CopyAndScale(44100, null);
			bank.GetInstruments().Add(instrument);
			byte[] plain = new byte[524288];
			byte[] interleaved = new byte[524288];

			Assert.True(BankWriter.WriteBank(bank, plain, false));
			Assert.True(BankWriter.WriteBank(bank, interleaved, true));

			// The header comes out in plain order, interleaved or not.
			Assert.Equal(BinaryUtil.ToFixedBytes(App.Localization.StringResources.GetText11(), 12), Slice(interleaved, 0, 12));
			Assert.Equal(Slice(interleaved, 0, 0x21), Slice(plain, 0, 0x21));
			Assert.Equal("Card            ", Encoding.ASCII.GetString(interleaved, 0x10, 16));
			Assert.Equal(1, interleaved[0x20]);
			// Bank info, then the unknown segment of 0xFF.
			Assert.Equal(1, plain[0x80]);
			Assert.Equal(new byte[] { 32, 32, 32 }, Slice(plain, 0x81, 3));
			Assert.Equal(0xFF, plain[144]);
			// The sample table: the sample, then the silence, then fill up to the instruments.
			int start = (plain[256] | plain[257] << 8 | plain[258] << 16) & 524287;
			// 1000 frames plus 2 of silence end on a multiple of 4, and the start falls within the
			// first 16 bytes after 0x4000.
			Assert.Equal(0, (start + 1000 + 2) % 4);
			Assert.InRange(start, 0x4000, 0x4010);
			Assert.Equal(1000 + 2, BitConverter.ToInt16(plain, 256 + 3));
			Assert.Equal(0xFF, plain[256 + 20]);
			Assert.Equal(0xFF, plain[0xFFF]);
			// Instruments from 0x1000, 80 bytes each, 128 of them, then fill up to the data.
			Assert.Equal("Piano     ", Encoding.ASCII.GetString(plain, 0x1000, 10));
			// The unused second slot carries GetText12 padded to 10 characters.
			Assert.Equal(App.Localization.StringResources.GetText12().PadRight(10), Encoding.ASCII.GetString(plain, 0x1000 + 80, 10));
			// 128 records of 80 bytes from 0x1000 end at 0x3800; everything from there up to
			// 0x3FFF is 0xFF.
			Assert.Equal(0xFF, plain[0x1000 + 128 * 80]);
			Assert.Equal(0xFF, plain[0x3FFF]);
			// The sample's data from its start address, then fill to the end.
			Assert.NotEqual(0, plain[start + 3 + 10]);
			Assert.Equal(0xFF, plain[0x7FFFF]);
		}

		private static byte[] Slice(byte[] data, int offset, int count)
		{
			byte[] part = new byte[count];
			Array.Copy(data, offset, part, 0, count);
			return part;
		}

		[Fact]
		public void SamplesTooLargeForTheCardAreRefused()
		{
			Bank bank = new Bank();
			bank.GetInstruments().Add(new Instrument());
			Sample sample = new Sample();
			sample.SetOriginalSamples(new float[270000]);
			sample.CopyAndScale(44100, null);
			// 270000 frames, with the loop ending at the sample's length; WriteBank must return
			// false for this sample.
			sample.SetLoopSettings(new Sample.LoopSettings(0, 269996, 270000));
			bank.GetInstruments()[0].GetPrimaryZone().GetSamples().Add(sample);

			Assert.False(BankWriter.WriteBank(bank, new byte[524288], true));
		}

		[Fact]
		public void FilterLiftsHighTonesAndReportsTheGain()
		{
			Sample sample = new Sample();
			float[] high = Harness.Tone(15000, 44100, 4410);
			sample.SetSamples(high);
			float gain;

			float[] filtered = sample.GetFilteredCopy(44100, true, out gain);
			// A 15000 Hz tone of peak 0.5 is raised by a gain between 2 and 5, and the copy's peak
			// is 0.5 times that gain.
			Assert.InRange(gain, 2f, 5f);
			Assert.InRange(a.SampleMath.GetPeak(filtered), 2 * 0.5f, 5 * 0.5f);

			sample.SetSamples(Harness.Tone(100, 44100, 4410));
			// A 100 Hz tone is left at gain 1.
			sample.GetFilteredCopy(44100, true, out gain);
			Assert.Equal(1f, gain);

			sample.SetSamples(high);
			// At a rate of 16000 the data comes back unchanged with gain 1, and it also comes back
			// unchanged at 44100 once SetNormalize(true) is on.
			Assert.Equal(high, sample.GetFilteredCopy(16000, true, out gain));
			Assert.Equal(1f, gain);
			sample.SetNormalize(true);
			Assert.Equal(high, sample.GetFilteredCopy(44100, true, out gain));
		}
	}
}
