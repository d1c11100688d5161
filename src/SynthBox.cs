/*
 * Lists presets from a scanned catalog, streams a byte buffer to the selected preset on a
 * BackgroundWorker in 8192-byte chunks, and passes the worker's progress and completion on as its
 * own ProgressChanged and Finished events. Resampler changes sample rates: it reduces the
 * target-to-source ratio by small primes, then runs a polyphase windowed-sinc filter at the
 * reduced up and down factors. BankWriter builds a bank image padded up to 0x80000 in a fixed
 * order: header, bank info, sample table, 128 instrument slots, then predictively quantized sample
 * data. The sample data is placed either by layouts stored with the samples or by a first-fit
 * arrangement over two address regions. With interleaving, the image is built in a scratch buffer
 * and its address and data bits are permuted into the caller's buffer in one final pass. A preset
 * must be selected before a send, or the transfer completes with a false result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using App.Localization;

namespace Acoustics
{
    /// <summary>
    /// Plain holder for a tone's format fields: each property reads and writes its backing field
    /// with no checks, so nothing keeps ByteRate, BlockAlign, Channels and BitsPerSample consistent
    /// with each other.
    /// </summary>
    public class ToneParameters
    {
        private int byteRate;
        private int bitsPerSample;
        private int blockAlign;
        private int channels;
        private Stage formatTag;
        private byte [] data;
        private int level;
        private int sampleRate;

        public int ByteRate { get { return byteRate; } set { byteRate = value; } }

        public int BitsPerSample { get { return bitsPerSample; } set { bitsPerSample = value; } }

        public int BlockAlign { get { return blockAlign; } set { blockAlign = value; } }

        public int Channels { get { return channels; } set { channels = value; } }

        public Stage FormatTag { get { return formatTag; } set { formatTag = value; } }

        public byte [] Data { get { return data; } set { data = value; } }

        public int Level { get { return level; } set { level = value; } }

        public int SampleRate { get { return sampleRate; } set { sampleRate = value; } }
    }

    internal partial class SampleUploader
    {
        /// <summary>
        /// Both identifiers are passed to catalog.Scan on every refresh, so they decide what the
        /// catalog finds.
        /// </summary>
        private const int VendorId = 1155;
        private const int ProductId = 41633;

        private BindingList<Preset> presets;
        /// <summary>
        /// Written by SelectPreset and RefreshPresets on the caller's thread and read once by
        /// OnDoWork on the worker thread.
        /// </summary>
        private Preset selectedPreset;
        private readonly Catalog<Preset> catalog;
        private readonly BackgroundWorker worker;

        /// <summary>
        /// Set only in the constructor, to the list catalog.GetItems returned then; RefreshPresets
        /// rescans the catalog but never replaces this reference.
        /// </summary>
        public BindingList<Preset> Presets
        {
            get { return presets; }
            private set { presets = value; }
        }

        private Preset SelectedPreset
        {
            get { return selectedPreset; }
            set { selectedPreset = value; }
        }

        #region Events
        /// <summary>
        /// Raised from OnWorkerProgressChanged with the worker's own args; per-chunk reports carry
        /// a ChunkInfo as UserState, while the 0 and 100 reports carry none.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// Carries the worker's completion args; Result is true after a full run and false when no
        /// preset was selected or the transfer threw.
        /// </summary>
        public event RunWorkerCompletedEventHandler Finished;
        #endregion

        #region Main Interface Methods
        /// <summary>
        /// The catalog must exist before Presets is read from it, and the worker handlers are
        /// attached before the first RefreshPresets, so the object is fully wired when the
        /// constructor returns.
        /// </summary>
        public SampleUploader()
        {
            catalog = new Catalog<Preset>();
            Presets = catalog.GetItems();

            worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };

            worker.ProgressChanged += new
                    ProgressChangedEventHandler(OnWorkerProgressChanged);
            worker.RunWorkerCompleted += new
                    RunWorkerCompletedEventHandler(OnWorkerCompleted);
            worker.DoWork += new DoWorkEventHandler(OnDoWork);

            RefreshPresets();
        }

        /// <summary>
        /// After a rescan, a previously selected preset that is no longer among the catalog's items
        /// is dropped, so a later send ends with a false result instead of using a stale preset.
        /// </summary>
        public void RefreshPresets()
        {
            catalog.Scan(VendorId, ProductId);

            if (SelectedPreset != null && !catalog.GetItems().Contains(SelectedPreset))
                SelectedPreset = null;
        }

        /// <summary>
        /// No check against the catalog: any value, including null, becomes the preset OnDoWork
        /// reads, and null makes the next transfer finish with a false result.
        /// </summary>
        public void SelectPreset(Preset preset)
        {
            SelectedPreset = preset;
        }

        /// <summary>
        /// The request holds the array reference, not a copy, so the buffer must stay unchanged
        /// until Finished is raised. BackgroundWorker.RunWorkerAsync throws
        /// InvalidOperationException while a previous run is still busy, so callers wait for
        /// Finished first.
        /// </summary>
        public void SendSample(byte[] sample)
        {
            //Start Background Worker
            worker.RunWorkerAsync(new TransferRequest()
                            { Kind = TransferKind.Send, data = sample });
        }

        /// <summary>
        /// Starts the same worker as SendSample, so the same single-run rule applies.
        /// </summary>
        public void ReceiveSample(byte[] sample)
        {
            //Start Background Worker
            worker.RunWorkerAsync(new TransferRequest()
                            { Kind = TransferKind.Receive, data = sample });
        }

        private enum TransferKind { Send, Receive }

        /// <summary>
        /// Passed as the UserState of each per-chunk progress report: TotalLength is the whole
        /// buffer's length and Offset is the index of the chunk's first byte in it.
        /// </summary>
        public struct ChunkInfo
        {
            public int TotalLength;
            public int Offset;
        }

        /// <summary>
        /// Boxed into the worker argument and unboxed in OnDoWork; data is an array reference, so
        /// the worker reads the caller's own buffer.
        /// </summary>
        private struct TransferRequest
        {
            public TransferKind Kind;
            public byte[] data;
        }
        #endregion

        #region Background worker methods
        /// <summary>
        /// Runs on the worker thread. It reports 0, performs the transfer with the preset captured
        /// at start, and sets e.Result, which OnWorkerCompleted forwards through Finished.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            TransferRequest request = (TransferRequest)e.Argument;
            // Report a progress percentage of '0'
            worker.ReportProgress(0);

            // Without a selected preset the transfer ends with a false result before any device
            // access. The preset is read once, so a selection changed meanwhile can't take over.
            Preset preset = SelectedPreset;
            if (preset == null)
            {
                e.Result = false;
                return;
            }

            try
            {
                if (request.Kind == TransferKind.Send)
                {
                    preset.Open(1, 5000);
                    preset.SendCommand(false,
                                       2, 0, 0, null);

                    // chunkCount is the length divided by 8192 with integer division: for a
                    // 32768-byte buffer it is 4, the chunks start at 0, 8192, 16384 and 24576, and
                    // progress goes 0, 25, 50, 75 before the final 100. An empty buffer skips the
                    // loop.
                    int chunkSize = 8192;
                    for (int chunkCount = request.data.Length / chunkSize, chunk = 0; chunk <
                            chunkCount; chunk++)
                    {
                        // Array.Copy throws ArgumentException if fewer than chunkSize bytes remain
                        // at the offset; the loop bound keeps every copy inside the data.
                        byte[] buffer = new byte[chunkSize];
                        Array.Copy(request.data, chunk * chunkSize, buffer, 0, chunkSize);
                        preset.SendData(1,
                                        buffer);

                        ChunkInfo info = new ChunkInfo()
                        { TotalLength = request.data.Length, Offset = chunk * chunkSize };
                        worker.ReportProgress((100 * chunk) / chunkCount,
                                        info);
                    }

                    // The closing command follows the last chunk; an exception from Open,
                    // SendCommand or SendData skips it and lands in the catch.
                    preset.SendCommand(false, 3,
                                        0, 0, null);
                }
            }
            catch
            {
                // Ends without the 100 report; the exception is caught here, so the completion
                // args carry no Error and only the false result marks the failure.
                e.Result = false;
                return;
            }

            worker.ReportProgress(100);
            e.Result = true;
        }
        // Update operation progress
        private void OnWorkerProgressChanged(object sender,
                ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises ProgressChanged on the synchronization context captured when
            // RunWorkerAsync was called, so subscribers run there rather than on the worker
            // thread.
            ProgressChanged(this, e); // Raise event
        }

        // Handle completion of the operation
        private void OnWorkerCompleted(object sender,
                RunWorkerCompletedEventArgs e)
        {
            // e.Result is the bool OnDoWork stored.
            Finished(this, e); // Raise event
        }
        #endregion
    }

    #region Digital Filters
    /// <summary>
    /// Stateless conversion over float arrays; every entry point goes through Filter, and the rate
    /// handed to it is the source rate.
    /// </summary>
    public static class Resampler
    {
        // List of first 12 primes for factorizing number
        private static readonly int[] primes =
                { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 };

        /// <summary>
        /// Reduction example: 44100 from 48000 divides both by the common primes 2, 2, 3, 5, 5,
        /// leaving up 147 and down 160. Each pass restarts from 2. Only primes up to 37 are tried,
        /// so common factors above 37 stay in both.
        /// </summary>
        public static float[] Resample(float[] samples, int sourceRate, int targetRate)
        {
            // Factorize num / den
            int up = targetRate, down = sourceRate;
            bool reduced;
            do
            {
                reduced = false;
                for (int i = 0; i < primes.Length; i++)
                {
                    int prime = primes[i];
                    if ((down % prime == 0) && (up % prime == 0))
                    {
                        down /= prime;
                        up /= prime;
                        reduced = true;
                        break;
                    }
                }
            }
            while (reduced == true);

            return Filter(samples, sourceRate, up, down);
        }

        /// <summary>
        /// Output length is samples.Length / factor with integer division, and the filter's cutoff
        /// becomes 0.5 / factor.
        /// </summary>
        public static float[] Decimate(float[] samples, int rate, int factor)
        {
            return
                Filter(samples, rate, 1, factor);
        }

        /// <summary>
        /// Output length is samples.Length × factor; the inserted zeros are never stored, because
        /// Filter's phase selection skips them.
        /// </summary>
        public static float[] Interpolate(float[] samples, int rate, int factor)
        {
            return
                Filter(samples, rate, factor, 1);
        }

        // polyphase windowed-sinc filter
        private static float[] Filter(float[] samples, int rate, int up, int down)
        {
            // the larger of the resampling factors
            int factor = ( up > down ) ? up : down;

            // window size in frames
            int halfWidth = (int)(rate * factor * 0.0005f);
            // halfWidth is rate × factor × 0.0005, truncated: at 44100 Hz with factor 160 it is
            // 3528, giving 7057 taps. The kernel lengthens with the larger factor because its
            // cutoff narrows as 0.5 / factor.
            int taps = 2 * halfWidth + 1;

            // generate window
            float[] window = new float[halfWidth];
            // step spreads the Blackman period over taps − 1, so window[0] is 0.42 − 0.5 + 0.08 =
            // 0 and values rise toward the centre. Only this rising half is stored because the
            // kernel is symmetric. When halfWidth is 0 the window is empty and step is never used.
            double step = (2.0 * System.Math.PI) / (taps - 1);
            double doubleStep = 2.0 * step;
            for (int k = 0; k < window.Length; k++)
            {
                // blackman window
                window[k] = (float)(
                                                0.42 -
                                                0.5 * System.Math.Cos(step * k) +
                                                0.08 * System.Math.Cos(doubleStep * k));
            }

            // generate kernel
            float[] kernel = new float[taps];
            // For up 147 and down 160 the cutoff is 1/320 of the upsampled rate, below the lower
            // of the two Nyquist limits.
            double cutoff = 0.5 / factor;

            // angular cutoff frequency
            double omega = (2 * System.Math.PI) * cutoff;
            // The centre tap is the limit of sin(ωi)/(πi) at i = 0, namely 2 × cutoff, scaled by
            // up like every other tap to restore the gain lost to zero insertion; for up 147 and
            // factor 160 it is 147/160.
            kernel[halfWidth] = (float)(up * (2 * cutoff));
            // Tap i uses window[halfWidth − i], so the outermost taps get the zero-valued
            // window[0] and the centre neighbours the largest stored values.
            for (int i = 1; i <= halfWidth; i++)
            {
                double value = ((up *
                                                System.Math.Sin(omega * i)) /
                                        (System.Math.PI * i)) *
                        window[halfWidth - i];
                kernel[halfWidth + i] = (float)value;
                kernel[halfWidth - i] = (float)value;
            }

            // adjust the signal length
            int length = samples.Length * up / down;
            // samples.Length × up is computed in int before the division; a product past int's
            // range wraps and can turn negative, which this turns into an empty output.
            if (length < 0) length = 0;

            // apply filter
            float[] output = new float[length];
            for (int n = 0; n < length; n++)
            {
                // n × down is the output's position on the upsampled grid. Shifting back by
                // halfWidth and dividing by up gives the first input the kernel reaches, and for a
                // non-negative numerator phase is the remainder, 0 to up − 1.
                int index = (n * down - halfWidth) / up;
                int phase = (n * down) - ((index * up) + halfWidth);
                float sum = 0.0f;
                // Each output visits taps / up inputs; with 7057 taps and up 147 that is 48.
                for (int tap = 0; tap < taps / up; tap++)
                {
                    // The first test keeps the kernel index up × tap − phase above zero; the
                    // bounds tests treat inputs beyond either end as zero.
                    if ((up * tap > phase) &&
                            (index + tap >= 0) &&
                            (index + tap < samples.Length))
                    {
                        sum += (samples[index + tap] *
                                        kernel[(up * tap) - phase]);
                    }
                }
                // No rescaling here: the output's gain comes from the kernel's scaling by up.
                output[n] = sum;
            }

            return output;
        }
    }
    #endregion

    #region Bank Writer
    /// <summary>
    /// Static helpers build the bank image. Quantize encodes the samples, Arrange assigns
    /// addresses, and WriteSampleData places the encoded bytes. WriteBank drives them in a fixed
    /// section order and optionally applies Interleave at the end.
    /// </summary>
    public class BankWriter
    {
        private const int HeaderSize = 4;
        private const int Alignment = 4;
        private const byte FillByte = 255;

        // Quantize PCM Data
        private static sbyte[] Quantize(float[] samples)
        {
            // Quantize and encode each sample against a running prediction
            int predicted = 0;
            // Each output byte holds a sign, a range and a 4-bit mantissa of the difference
            // between the scaled input and the running prediction. The prediction advances by the
            // value that code represents, not by the raw difference, so rounding is carried into
            // the next sample.
            sbyte[] encoded = new sbyte[samples.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                // The scale is negative, so the stored sign is the opposite of the input's: an
                // input of 0.01 gives an error of −12, which is below 16 and is stored as −12.
                const int scale = -1247;
                int error = (int)(samples[i] * scale);

                // saturate prediction error
                error = System.Math.Max(-1984, System.Math.Min(error - predicted,
                                1984));

                // separate sign and magnitude
                int sign = 1;
                // Clamping the difference to ±1984 caps range at 7: 1984 gives range 7, mantissa
                // 15 and code (7 << 4) | 15 = 127, the largest sbyte value, and (15 + 16) << 6
                // rebuilds exactly 1984.
                int magnitude = error;
                if (magnitude < 0)
                {
                    sign = -1;
                    magnitude *= -1;
                }

                // determine coding range
                int range = 0;
                // For a difference of 124 the loop stops at bit 3, since 16 << 3 = 128 > 124, so
                // range is 3; 124 >> 2 is 31, and 31 − 16 masked to 4 bits is 15, giving the byte
                // (3 << 4) | 15 = 63.
                if (magnitude >= 16)
                {
                    for (int bit = 0; bit < 7; bit++)
                    {
                        if (16 << bit > magnitude)
                            break;

                        range = bit + 1;
                    }
                }

                // With range 0 the magnitude is kept whole, so differences below 16 are exact;
                // above that the low range − 1 bits are dropped together with the implied leading
                // 16.
                if (range > 0)
                {
                    // shift magnitude to remove leading zeros
                    magnitude = magnitude >> (range - 1);

                    // keep the lower 4 bits
                    magnitude -= 16;
                    magnitude &= 15;
                }

                // update prediction
                int delta = magnitude;
                if (range > 0)
                {
                    delta += 16;
                    delta = delta << (range - 1);
                }
                // Continuing the 124 example, delta is (15 + 16) << 2 = 124, so the prediction
                // matches the input exactly; differences whose dropped bits were non-zero leave a
                // remainder for the next sample.
                predicted += delta * sign;

                // combine range and magnitude, apply sign
                encoded[i] = (sbyte)(((range << 4) | magnitude) * sign);
            }

            // The output has one byte per input sample, in the same order.
            return encoded;
        }

        // Bit interleaving algorithm
        private static void Interleave(byte[] source, byte[] target)
        {
            // Each source index is mapped to a destination by OR-ing shifted copies of the index
            // under fixed masks, and each byte's bits are rearranged the same way. The target must
            // be large enough for every destination those masks produce from the source's indices.
            for (int i = 0; i < source.Length; i++)
            {
                // scatter the address bits
                int address = i;
                int position = address & 393217;
                position |= (address >> 1) & 55808;
                position |= (address >> 3) & 14;
                position |= (address >> 4) & 128;
                position |= (address << 1) & 256;
                position |= (address << 2) & 66576;
                position |= (address << 3) & 64;
                position |= (address << 4) & 8224;

                // scramble the data bits
                int value = source[i];
                int bits = (value >> 1) & 8;
                bits |= (value >> 2) & 1;
                bits |= (value >> 4) & 4;
                bits |= (value >> 6) & 2;
                bits |= (value << 2) & 160;
                bits |= (value << 3) & 16;
                bits |= (value << 6) & 64;

                // store packed bits
                target[position] = (byte)bits;
            }
        }

        // Deinterleaving algorithm
        private static void Deinterleave(byte[] source, byte[] target)
        {
            // Uses its own index and bit masks; WriteBank passes only the 33-byte header through
            // here, before the final Interleave pass over the whole image.
            for (int i = 0; i < source.Length; i++)
            {
                // scatter the address bits
                int address = i;
                int position = address & 393217;
                position |= (address >> 1) & 128;
                position |= (address >> 2) & 16644;
                position |= (address >> 3) & 8;
                position |= (address >> 4) & 514;
                position |= (address << 1) & 111616;
                position |= (address << 3) & 112;
                position |= (address << 4) & 2048;

                // unscramble the data bits
                int value = source[i];
                int bits = (value >> 2) & 40;
                bits |= (value >> 3) & 2;
                bits |= (value >> 6) & 1;
                bits |= (value << 1) & 16;
                bits |= (value << 2) & 4;
                bits |= (value << 4) & 64;
                bits |= (value << 6) & 128;

                // store packed bits
                target[position] = (byte)bits;
            }
        }

        // find ordering for optimal layout
        private static bool Arrange(List<Sample> samples,
                        Dictionary<Sample, Sample.LoopSettings> layout)
        {
            // sort by size, largest first
            samples.Sort((first, second) =>
            {
                // The comparer reads GetSamples().Length on every comparison; multiplying by −1
                // reverses the order so the longest samples come first.
                int firstLength = first.GetSamples().Length;
                int secondLength = second.GetSamples().Length;
                return firstLength.CompareTo(secondLength) * -1;
            }

            );

            // sample data starts at 0x4000,
            // the first region ends at 0x40000
            int position = 0x4000, limit = 0x40000;

            // Each pass places the first sample in the list that fits below the current limit,
            // removes it and starts over. When none fits, the second region is tried once, and a
            // failure there returns false.
            while (samples.Count > 0)
            {
                bool placed = false;

                foreach (Sample sample in samples)
                {
                    // byte count
                    int required = sample.GetSamples().Length + HeaderSize + Alignment;
                    // required counts the data plus header and alignment slack; the test is
                    // strict, so a sample that would reach limit exactly is not placed in that
                    // region.
                    if ((position + required) < limit)
                    {
                        // align past the header
                        position = BinaryUtil.AlignUp(position + HeaderSize, Alignment);

                        // If the aligned position is a multiple of 4, subtracting (fadeLength + 2)
                        // & 3 makes start + fadeLength + 2 a multiple of 4 too: with fade length
                        // 11 the offset is 13 & 3 = 1, and start moves back one byte.
                        int misalignment = ((sample.GetLoopSettings().GetFadeLength() + 2) & 3);
                        position -= misalignment;

                        // With start S, loop end 200 and fade length 300, the stored settings are
                        // start S, end S + 202 and fade S + 302, and the next sample is tried from
                        // S + 300.
                        int end, fade;
                        int start = position;
                        position += sample.GetLoopSettings().GetEnd();
                        end = position + 2;
                        position = start + sample.GetLoopSettings().GetFadeLength();
                        fade = position + 2;

                        // Dictionary.Add throws ArgumentException for a key already present, so
                        // each sample object may occur only once in the list.
                        layout.Add(sample,
                                        new Sample.LoopSettings(start, end, fade));
                        // Removing from the list inside the foreach is followed at once by break,
                        // so the enumerator is never advanced over the changed list.
                        samples.Remove(sample);
                        placed = true;
                        break;
                    }
                }

                if (!placed)
                {
                    // continue in the region
                    // between 0x40000 -> 0x80000
                    if (limit < 0x80000)
                    {
                        // Samples already placed keep their addresses in the first region; only
                        // the remaining ones continue from 0x40000.
                        position = 0x40000;
                        limit = 0x80000;
                    }
                    else
                    {
                        // On this path the layout holds the samples placed so far and the list
                        // holds the rest.
                        return false; // sample data too large
                    }
                }
            }
            return true;
        }

        // write the encoded data of a sample at its address
        private static void WriteSampleData(BinaryWriter writer,
                Sample sample, Sample.LoopSettings settings, float[] samples)
        {
            // Encoded bytes start three bytes after the sample's start address.
            writer.BaseStream.Position = (settings.GetStart() + 3);

            // silence everything past the end of a non-looping sample
            if (sample.IsLoopEnabled() == false)
            {
                // For a non-looping sample every value from index end − start onward is zeroed in
                // the caller's array; under Arrange's settings that index is the loop end plus 2.
                for (int i = 0; i < samples.Length; i++)
                {
                    if (i >= settings.GetEnd() - settings.GetStart())
                    {
                        samples[i] = 0.0f;
                    }
                }
            }

            // Under Arrange's settings this equals the fade length: fade length 300 writes 300
            // bytes from start + 3.
            int count = (settings.GetFadeLength() - settings.GetStart()) - 2;
            // The whole array is quantized so that the prediction runs from the first sample, even
            // though only count bytes are written.
            sbyte[] encoded = Quantize(samples);

            for (int i = 0; i < count; i++)
            {
                writer.Write(encoded[i]);
            }
        }

        // Write the bank image
        public static bool WriteBank(Bank bank,
                        byte[] output, bool interleave)
        {
            // When interleaving, the image is built in a scratch buffer
            // and scrambled into the output at the end
            byte[] image = ((interleave == true) ? (new byte[0x80000]) : output);
            // The stream wraps image itself, so every write lands in image. A MemoryStream built
            // over an array cannot grow, so a write past its end throws.
            BinaryWriter writer = new BinaryWriter(new MemoryStream(image));

            // Write 9 0xFF Sectors (Header)
            writer.BaseStream.Position = (0);
            // Fills 0x90 bytes with 0xFF from offset 0. The header then overwrites its 33 bytes,
            // or their scattered places, and the bank info overwrites 0x80 to 0x8F.
            BinaryUtil.Fill(writer, FillByte, (9 * 0x10));

            // Write bank header
            byte[] header = new byte[0x20 + 0x01];
            // first 12 bytes: signature
            Array.Copy(BinaryUtil.ToFixedBytes(StringResources.GetText11(), 12), 0, header,
                            0, 12);
            // Bytes 12 to 15 are the same constants in every bank.
            header[12] = 78;
            header[13] = 177;
            header[14] = 83;
            header[15] = 172;

            // 17th to 32nd byte has the bank name
            Array.Copy(BinaryUtil.ToFixedBytes(bank.GetName(), 0x10), 0, header, 0x10,
                            0x10);

            // 33rd (last) byte has the number of instruments
            header[0x20] = (byte)bank.GetInstrumentCount();

            // The header is stored in the inverse layout so that the final Interleave pass puts it
            // back in plain byte order. When interleave is off, it is written plain.
            if (interleave)
            {
                Deinterleave(header, image);
            }
            else
            {
                Array.Copy(header, image, header.Length);
            }

            // Write bank info
            writer.BaseStream.Position = (0x80);
            // Bank info fills 0x80 to 0x8F: a count byte, three bytes of 32, an 8-byte version and
            // a 4-byte signature. The byte cast keeps the low 8 bits of the count, so 300
            // instruments would read as 44, here and in the header.
            writer.Write((byte)(bank.GetInstrumentCount() & 255));
            writer.Write((byte)(32));
            writer.Write((byte)(32));
            writer.Write((byte)(32));
            writer.Write(BinaryUtil.ToFixedBytes(bank.GetVersion(), 8));
            writer.Write(BinaryUtil.ToFixedBytes(bank.GetSignature(), 4));

            // Write 7 0xFF Sectors (Unknown Segment)
            writer.BaseStream.Position = (144);
            // 0x90 plus 7 × 16 bytes ends exactly at 256, where the sample table starts.
            BinaryUtil.Fill(writer, FillByte, (7 * 0x10));

            // Collect the samples for the table and the layout
            List<Sample> tableSamples = new List<Sample>();
            List<Sample> layoutSamples = new List<Sample>();
            // Only enabled zones contribute. A LoopMode.None sample goes to both lists, other
            // kinds except PingPong go only to the table, and PingPong samples go to neither,
            // being referenced later by their loopPoint index.
            foreach (Instrument instrument in bank.GetInstruments())
            {
                if (instrument.GetPrimaryZone().GetEnabled() == true)
                {
                    foreach (Sample sample in
                                    instrument.GetPrimaryZone().GetSamples())
                    {
                        if (sample.loopPoint.GetKind() == Sample.LoopMode.None)
                        {
                            layoutSamples.Add(sample);
                        }

                        if (sample.loopPoint.GetKind() !=
                                        Sample.LoopMode.PingPong)
                        {
                            tableSamples.Add(sample);
                        }
                    }
                }

                if (instrument.GetSecondaryZone().GetEnabled() == true)
                {
                    foreach (Sample sample in
                                    instrument.GetSecondaryZone().GetSamples())
                    {
                        if (sample.loopPoint.GetKind() == Sample.LoopMode.None)
                        {
                            layoutSamples.Add(sample);
                        }

                        if (sample.loopPoint.GetKind() !=
                                        Sample.LoopMode.PingPong)
                        {
                            tableSamples.Add(sample);
                        }
                    }
                }
            }

            // add the silence sample while there is room
            if (layoutSamples.Count < 128)
            {
                // The silence sample joins both lists only while fewer than 128 samples need
                // placing; placeholder instrument slots refer to it by its table index.
                tableSamples.Add(bank.GetSilence());
                layoutSamples.Add(bank.GetSilence());
            }

            // select order
            Dictionary<Sample, Sample.LoopSettings> layout;
            // Every layout sample is already LoopMode.None, so in the stored branch only the loop
            // index of −1 decides which samples receive their stored settings.
            if (bank.UsesStoredLayout() == true)
            {
                layout = new Dictionary<Sample, Sample.LoopSettings>(layoutSamples.Count);
                // apply the layout stored with each sample
                foreach (Sample sample in layoutSamples)
                {
                    if (sample.loopPoint.GetKind() == Sample.LoopMode.None &&
                                    sample.loopPoint.GetIndex()
                                    == -1)
                    {
                        layout.Add(sample,
                                        sample.GetLoopSettings());
                    }
                }
            }
            else
            {
                // compute a layout
                layout = new Dictionary<Sample, Sample.LoopSettings>(layoutSamples.Count);
                // Arrange removes each sample from layoutSamples as it places it; that list is not
                // read afterwards. A false return stops the write with the image only partly
                // built.
                if (Arrange(layoutSamples, layout) == false)
                {
                    // the samples do not fit
                    return false;
                }
            }

            // Write sample table
            writer.BaseStream.Position = (256);
            // Each entry is 10 bytes: a 3-byte little-endian packed address, two 16-bit offsets
            // and three single bytes. The table grows from 256 and is padded from its end to
            // 0x1000.
            for (int index = 0; index < tableSamples.Count; index++)
            {
                Sample sample = tableSamples[index];
                // In the computed branch TryGetValue replaces this value with the type's default
                // when the sample has no layout, as for table-only loop kinds.
                Sample.LoopSettings settings = new Sample.LoopSettings();
                if (bank.UsesStoredLayout() == false)
                {
                    // computed layout
                    layout.TryGetValue(sample, out settings);
                }
                else
                {
                    // stored layout
                    settings.SetStart(sample.GetLoopSettings().GetStart());
                    settings.SetEnd(sample.GetLoopSettings().GetEnd());
                    settings.SetFadeLength(sample.GetLoopSettings().GetFadeLength());
                }

                // 24-bit entry: start address with play count,
                // loop and direction flags
                int entry = (((((((settings.GetStart()) & 524287) | 524288) |
                                        ((sample.GetPlayCount() << 20) &
                                        3145728)) |
                                ((sample.IsLoopEnabled() == true) ?
                                        0 : 4194304)) |
                        ((((int)(sample.GetLoopDirection()) << 23)) &
                        8388608)));

                // Example: start 0x4004, play count 1, loop enabled, direction 0 packs to 0x4004 |
                // 0x80000 | 0x100000 = 0x184004, written low byte first as 0x04, 0x40, 0x18.
                writer.Write((byte)((entry) & 255));
                writer.Write((byte)(((entry) & 65280)
                                >> 8));
                writer.Write((byte)(((entry) & 16711680)
                                >> 16));
                // BinaryWriter writes both shorts little-endian: the distance from start to fade,
                // then from end to fade.
                writer.Write((short)((settings.GetFadeLength() - settings.GetStart())));
                writer.Write((short)((settings.GetFadeLength() - settings.GetEnd())));
                writer.Write((byte)((BinaryUtil.ClampToBits(sample.GetSampleStart() +
                                        64, 8))));
                // The envelope Id minus 5 is truncated to one byte.
                writer.Write((byte)((((int)sample.GetAmpEnvelope().Id) -
                                5)));
                writer.Write((byte)((BinaryUtil.ClampToBits(sample.GetBlockSize(),
                                8))));
            }

            // Fill up to the instrument section
            BinaryUtil.PadTo(writer, FillByte, 0x1000);

            // Write instruments
            writer.BaseStream.Position = (0x1000);
            // Every image gets 128 slots of 80 bytes, 16 for the instrument and 32 per zone, so
            // they span 0x1000 to 0x3800, below the 0x4000 padding target.
            for (int slot = 0; slot < 128; slot++)
            {
                Instrument instrument;
                // Slots past the bank's instruments get a placeholder with a Primary-triggered
                // zone whose key-range fields are all 0.
                if (slot >= bank.GetInstruments().Count)
                {
                    instrument = new Instrument();
                    instrument.Name = StringResources.GetText12();
                    Zone zone = new Zone();
                    zone.SetTrigger(Polarity.Primary);
                    ProfileBuilder profile = new ProfileBuilder();
                    profile.Rate1 = 0;
                    profile.Level1 = 0;
                    profile.Rate2 = 0;
                    profile.Level2 = 0;
                    profile.Rate3 = 0;
                    profile.Level3 = 0;
                    profile.Rate4 = 0;
                    profile.Level4 = 0;
                    profile.Curve = 0;
                    zone.SetKeyRange(profile);
                    instrument.SetPrimaryZone(zone);
                }
                else
                {
                    instrument = bank.GetInstruments()[slot];
                }

                writer.Write(BinaryUtil.ToFixedBytes(instrument.Name, 10));
                // Program in the high nibble, group in the low: program 3 and group 2 give 0x32;
                // bits above the nibble are masked off.
                writer.Write((byte)(((instrument.GetProgram()
                                << 4) & 240) |
                                ((byte)instrument.GetGroup() & 15)));
                // Sustain and reverb are stored as 127 minus the value, as are the four key-range
                // levels below.
                writer.Write((byte)(127 -
                                instrument.GetSustain()));
                writer.Write((byte)(127 -
                                instrument.GetReverb()));
                writer.Write((byte)instrument.GetChorus());
                writer.Write((byte)instrument.GetVoices());
                writer.Write((byte)instrument.GetCutoff());

                for (int zoneIndex = 0; zoneIndex < 2; zoneIndex++)
                {
                    Zone zone = ((zoneIndex == 0) ?
                                    instrument.GetPrimaryZone() : instrument.GetSecondaryZone());
                    // Eleven filter-envelope bytes per zone: the envelope's Id, or 255 when its
                    // name equals the GetText13 string. Unused positions get 0 in the first
                    // position of a Primary-triggered zone and 255 elsewhere.
                    for (int i = 0; i < 11; i++)
                    {
                        if (i < zone.GetSamples().Count)
                        {
                            writer.Write((zone.GetSamples()[i].GetFilterEnvelope().Name != StringResources.GetText13())
                                            ? zone.GetSamples()[i].GetFilterEnvelope().Id
                                            : ((byte)255));
                        }
                        else
                        {
                            writer.Write(
                                            zone.GetTrigger() == Polarity.Primary && i == 0
                                            ? ((byte)0) : ((byte)255));
                        }
                    }

                    for (int i = 0; i < 12; i++)
                    {
                        if (i < zone.GetSamples().Count)
                        {
                            // Twelve sample bytes per zone: the table index for non-PingPong
                            // samples and the loopPoint index for PingPong ones. IndexOf returns
                            // −1 for a sample missing from the table, which the byte cast writes
                            // as 255.
                            writer.Write((zone.GetSamples()[i].loopPoint.GetKind() != Sample.LoopMode.PingPong)
                                            ? ((byte)tableSamples.IndexOf(zone.GetSamples()[i]))
                                            : (byte)zone.GetSamples()[i].loopPoint.GetIndex());
                        }
                        else
                        {
                            // Placeholders are recognised by name, so any instrument named with
                            // the GetText12 string gets the silence index in the first eight empty
                            // positions of a Primary-triggered zone.
                            if (i < 8 && zone.GetTrigger() == Polarity.Primary && instrument.Name
                                            == StringResources.GetText12())
                            {
                                writer.Write(((byte)tableSamples.IndexOf(bank.GetSilence())));
                            }
                            else
                            {
                                writer.Write((byte)255);
                            }
                        }
                    }

                    // Nine key-range bytes close each zone: four rate and inverted-level pairs,
                    // then the curve.
                    writer.Write((byte)zone.GetKeyRange().Rate1);
                    writer.Write((byte)(127 -
                                    zone.GetKeyRange().Level1));
                    writer.Write((byte)zone.GetKeyRange().Rate2);
                    writer.Write((byte)(127 -
                                    zone.GetKeyRange().Level2));
                    writer.Write((byte)zone.GetKeyRange().Rate3);
                    writer.Write((byte)(127 -
                                    zone.GetKeyRange().Level3));
                    writer.Write((byte)zone.GetKeyRange().Rate4);
                    writer.Write((byte)(127 -
                                    zone.GetKeyRange().Level4));
                    writer.Write((byte)zone.GetKeyRange().Curve);
                }
            }

            // Fill up to the sample data
            BinaryUtil.PadTo(writer, FillByte, 0x4000);

            // Write sample data
            writer.BaseStream.Position = (0x4000);
            // end tracks the furthest position any sample write reached, so the final padding
            // starts past the last data whatever order the dictionary enumerates.
            int end = 0;
            foreach (Sample sample in layout.Keys)
            {
                // Every sample is rendered at 44100 and divided by its own peak, since peak
                // restarts at 0 per sample; a copy whose peak is 0 is written unscaled.
                int rate = 44100;
                float peak = 0.0f;
                float[] data = null;

                Sample.LoopSettings settings;

                // Only samples with loop index −1 are rendered; the rest leave data null and are
                // skipped below.
                if (sample.loopPoint.GetIndex() == -1)
                {
                    float samplePeak;
                    data = sample.GetFilteredCopy(rate, true,
                                    out samplePeak);
                    peak = System.Math.Max(peak,
                                    samplePeak);
                }

                if (data != null &&
                                layout.TryGetValue(sample,
                                                out settings))
                {
                    if (peak > 0.0f)
                    {
                        for (int i = 0;
                                        i < data.Length;
                                        i++)
                        {
                            data[i] /= peak;
                        }
                    }

                    WriteSampleData(writer, sample, settings,
                                    data);
                    end = System.Math.Max((int)writer.BaseStream.Position,
                                    end);
                }
            }

            // Fill the rest of the image
            writer.BaseStream.Position = (end + 1);
            // The bytes after the last sample data, up to 0x80000, become 0xFF.
            BinaryUtil.PadTo(writer, FillByte, 0x80000);

            // Without interleaving the writes already went straight into output, so there is
            // nothing left to copy.
            if (interleave)
            {
                Interleave(image, output);
            }

            // True only after every section has been written; the false returns come solely from
            // Arrange failing to fit the samples.
            return true;
        }
    }
    #endregion
}
