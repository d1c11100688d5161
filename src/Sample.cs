/*
 * Models one audio sample for editing: a buffer of original data, a working buffer derived from
 * it, loop start, end and fade-length positions, playback settings, and a cache of zero crossings.
 * CopyAndScale fills the working buffer, either from another sample or from the originals
 * multiplied by the decay value. SetSamples and CopyAndScale clear the crossing cache. The Adjust
 * methods move one loop position by one sample or to the next zero crossing, rebuilding the cache
 * through FindZeroCrossings on first use and clamping the result to a limit.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using App.Localization;
using a;

namespace Acoustics
{
    public class Sample : INotifyPropertyChanged
    {
        public struct LoopPoint
        {
            private int index;

            private Sample.LoopMode kind;

            /// <summary>
            /// Setting the index to -1 also forces the kind to None, but any other index leaves the
            /// kind unchanged.
            /// </summary>
            public void SetIndex(int value)
            {
                index = value;
                if (index == -1)
                {
                    kind = Sample.LoopMode.None;
                }
            }

            public int GetIndex(){return index;}

            /// <summary>
            /// Choosing None resets the index to -1, so whichever setter is called, None and -1
            /// stay paired.
            /// </summary>
            public void SetKind(Sample.LoopMode value)
            {
                kind = value;
                if (kind == Sample.LoopMode.None)
                {
                    index = -1;
                }
            }

            public Sample.LoopMode GetKind(){return kind;}
        }

        public enum LoopMode
        {
            None,
            Forward,
            PingPong
        }

        public struct ZeroCrossing
        {
            public enum CrossingDirection
            {
                Falling,
                Rising
            }

            public int position;

            public Sample.ZeroCrossing.CrossingDirection direction;
        }

        public enum LoopDirection
        {
            Forward,
            Backward
        }

        public class LoopSettings
        {
            private int start;

            private int end;

            private int fadeLength;

            public void SetStart(int value)
            {
                start = value;
            }

            public int GetStart(){return start;}

            public void SetEnd(int value)
            {
                end = value;
            }

            public int GetEnd(){return end;}

            public void SetFadeLength(int value)
            {
                fadeLength = value;
            }

            public int GetFadeLength(){return fadeLength;}

            /// <summary>
            /// These defaults stay until a loader replaces them; Zone.TryLoadSample sets all three
            /// when it loads a file.
            /// </summary>
            public LoopSettings()
            {
                SetStart(524287);
                SetEnd(65535);
                SetFadeLength(65535);
            }

            public LoopSettings(int start, int end, int fadeLength)
            {
                SetStart(start);
                SetEnd(end);
                SetFadeLength(fadeLength);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string name;

        private string filePath;

        private int rootKey;

        private Sample.LoopSettings loopSettings;

        private bool loopEnabled;

        private int playCount;

        private Sample.LoopDirection loopDirection;

        private Envelope ampEnvelope;

        private Envelope filterEnvelope;

        private int sampleStart;

        private int blockSize;

        private float decay;

        /// <summary>
        /// Holds the data as loaded; CopyAndScale copies from it into the working buffer before
        /// scaling, so repeated calls start from the same values.
        /// </summary>
        private float[] originalSamples;

        private float[] samples;

        private bool clipped;

        public float volume;

        public Sample.LoopPoint loopPoint;

        private bool normalize;

        /// <summary>
        /// Null means not yet computed; FindZeroCrossings fills it on demand, and SetSamples and
        /// CopyAndScale reset it to null.
        /// </summary>
        private Sample.ZeroCrossing[] crossings;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // The name is passed through BinaryUtil.Truncate with 16 before comparing, so a change
                // event fires only when the processed name differs.
                string text = BinaryUtil.Truncate(value, 16);
                if (name != text)
                {
                    name = text;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(StringResources.GetText21()));
                }
            }
        }

        public void SetFilePath(string value)
        {
            filePath = value;
        }

        public string GetFilePath(){return filePath;}

        public void SetRootKey(int value)
        {
            rootKey = value;
        }

        public int GetRootKey(){return rootKey;}

        public void SetLoopSettings(Sample.LoopSettings value)
        {
            loopSettings = value;
        }

        public Sample.LoopSettings GetLoopSettings(){return loopSettings;}

        public void SetLoopEnabled(bool value)
        {
            loopEnabled = value;
        }

        public bool IsLoopEnabled(){return loopEnabled;}

        public void SetPlayCount(int value)
        {
            playCount = value;
        }

        public int GetPlayCount(){return playCount;}

        public void SetLoopDirection(Sample.LoopDirection value)
        {
            loopDirection = value;
        }

        public Sample.LoopDirection GetLoopDirection(){return loopDirection;}

        public void SetAmpEnvelope(Envelope value)
        {
            ampEnvelope = value;
        }

        public Envelope GetAmpEnvelope(){return ampEnvelope;}

        public void SetFilterEnvelope(Envelope value)
        {
            filterEnvelope = value;
        }

        public Envelope GetFilterEnvelope(){return filterEnvelope;}

        public void SetSampleStart(int value)
        {
            sampleStart = value;
        }

        public int GetSampleStart(){return sampleStart;}

        public void SetBlockSize(int value)
        {
            blockSize = value;
        }

        public int GetBlockSize(){return blockSize;}

        public float GetDecay(){return decay;}

        public void SetDecay(float value)
        {
            decay = value;
        }

        public void SetOriginalSamples(float[] value)
        {
            originalSamples = value;
        }

        public float[] GetOriginalSamples(){return originalSamples;}

        /// <summary>
        /// Replacing the buffer discards cached crossings, since their positions describe the old
        /// data, then raises a change event.
        /// </summary>
        public void SetSamples(float[] value)
        {
            samples = value;
            SetCrossings(null);
            OnPropertyChanged(StringResources.GetText137());
        }

        public float[] GetSamples(){return samples;}

        public void SetClipped(bool value)
        {
            clipped = value;
        }

        public bool IsClipped(){return clipped;}

        public void SetNormalize(bool value)
        {
            normalize = value;
        }

        public bool IsNormalized(){return normalize;}

        public Sample.ZeroCrossing[] GetCrossings(){return crossings;}

        private void SetCrossings(Sample.ZeroCrossing[] value)
        {
            crossings = value;
        }

        /// <summary>
        /// When called without an argument, the calling member's name is supplied as the property
        /// name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void AlignLoopToFrames()
        {
        }

        /// <summary>
        /// With a source holding samples, its data and clipped flag are copied verbatim and
        /// sampleRate is not used. Otherwise the originals are copied and scaled by the decay
        /// value, flagging clipping if any result exceeds magnitude 1, for example 1.1 times 0.98
        /// gives 1.078.
        /// </summary>
        public void CopyAndScale(int sampleRate, Sample source)
        {
            // Crossings are cleared up front because both paths below may rewrite the working
            // buffer in place, which SetSamples alone would not catch.
            SetCrossings(null);
            if (source != null && source.GetSamples() != null)
            {
                int length = source.GetSamples().Length;
                // The existing array is reused when its length already matches, so only a
                // reallocation goes through SetSamples and raises its change event.
                if (GetSamples() == null || GetSamples().Length != length)
                {
                    SetSamples(new float[length]);
                }
                System.Array.Copy(source.GetSamples(), GetSamples(), length);
                SetClipped(source.IsClipped());
                return;
            }
            // With no source data and no originals, the working buffer is left as it is.
            if (GetOriginalSamples() == null)
            {
                return;
            }
            int count = GetOriginalSamples().Length;
            if (GetSamples() == null || GetSamples().Length != count)
            {
                SetSamples(new float[count]);
                System.Array.Copy(GetOriginalSamples(), GetSamples(), count);
            }
            else
            {
                System.Array.Copy(GetOriginalSamples(), GetSamples(), count);
            }
            // The flag is reset before the loop so it reports only this pass; with decay 0.98, an
            // original of 1.05 becomes 1.029 and sets it, while 1.02 becomes 0.9996 and does not.
            SetClipped(false);
            for (int i = 0; i < count; i++)
            {
                GetSamples()[i] *= GetDecay();
                if (System.Math.Abs(GetSamples()[i]) > 1f)
                {
                    SetClipped(true);
                }
            }
        }

        /// <summary>
        /// Hands back the working array itself rather than a copy, so writes through output change
        /// this sample; without data it gives a new empty array. The rate is not read.
        /// </summary>
        public void ExportSamples(int sampleRate, ref float[] output)
        {
            if (GetSamples() == null)
            {
                output = new float[0];
                return;
            }
            output = GetSamples();
        }

        /// <summary>
        /// Works on a copy so the working buffer is untouched, and returns as gain the ratio of the
        /// filtered peak to the unfiltered one, never below 1.
        /// </summary>
        public float[] GetFilteredCopy(int sampleRate, bool applyFilter, out float gain)
        {
            float[] copy = new float[GetSamples().Length];
            System.Array.Copy(GetSamples(), copy, GetSamples().Length);
            BiquadFilter filter = null;
            if (applyFilter && !IsNormalized())
            {
                // A filter is built only when 8192 divided by the rate is below 0.5, meaning
                // positive rates above 16384 Hz: at 44100 the ratio is about 0.186 and a filter is
                // used, at 16000 it is 0.512 and none is.
                double ratio = 8192.0 / sampleRate;
                if (ratio < 0.5)
                {
                    filter = new BiquadFilter(BiquadFilter.BandType.HighShelf, ratio, 0.70700001716613770, 0.0);
                    filter.Invert();
                }
            }
            float peak = 0f;
            float filteredPeak = 0f;
            // Both peaks are measured in the same pass, before and after each value is filtered.
            if (filter != null)
            {
                for (int i = 0; i < copy.Length; i++)
                {
                    peak = System.Math.Max(System.Math.Abs(copy[i]), peak);
                    copy[i] = filter.Process(copy[i]);
                    filteredPeak = System.Math.Max(System.Math.Abs(copy[i]), filteredPeak);
                }
            }
            else
            {
                peak = SampleMath.GetPeak(copy);
                filteredPeak = peak;
            }
            // A near-silent buffer would make the ratio divide by almost zero, so gain falls back
            // to 1; otherwise a peak of 0.5 filtered to 0.6 gives 1.2, while 0.5 filtered to 0.4
            // is raised to 1.
            if (peak < float.Epsilon)
            {
                gain = 1f;
            }
            else
            {
                gain = System.Math.Max(filteredPeak / peak, 1f);
            }
            return copy;
        }

        /// <summary>
        /// The copy is shallow: the buffers, loop settings, envelopes and PropertyChanged
        /// subscribers are shared with the original, while value fields such as loopPoint are
        /// copied.
        /// </summary>
        public Sample Clone()
        {
            return (Sample)MemberwiseClone();
        }

        /// <summary>
        /// Moving forward caps the start at the loop end and moving back floors it at 0; the result
        /// is true only when the start actually changed, so a start already at its limit returns
        /// false.
        /// </summary>
        public bool AdjustLoopStart(bool snapToCrossing, bool forward)
        {
            int position;
            if (forward)
            {
                position = SnapForward(snapToCrossing, GetLoopSettings().GetStart(), GetLoopSettings().GetEnd());
            }
            else
            {
                position = SnapBackward(snapToCrossing, GetLoopSettings().GetStart(), 0);
            }
            if (GetLoopSettings().GetStart() != position)
            {
                GetLoopSettings().SetStart(position);
                return true;
            }
            return false;
        }

        public bool AdjustLoopEnd(bool snapToCrossing, bool forward, int margin)
        {
            int position;
            if (forward)
            {
                // A negative margin caps the end at the fade length; otherwise the cap is the
                // sample count minus the margin, for example 996 for 1000 samples with margin 4.
                int limit = ((margin < 0) ? GetLoopSettings().GetFadeLength() : (GetSamples().Length - margin));
                position = SnapForward(snapToCrossing, GetLoopSettings().GetEnd(), limit);
            }
            else
            {
                // Moving back never takes the end below the loop start.
                position = SnapBackward(snapToCrossing, GetLoopSettings().GetEnd(), GetLoopSettings().GetStart());
            }
            if (GetLoopSettings().GetEnd() != position)
            {
                GetLoopSettings().SetEnd(position);
                return true;
            }
            return false;
        }

        public bool AdjustFadeLength(bool snapToCrossing, bool forward, int margin)
        {
            int position;
            if (forward)
            {
                // Forward movement is capped at the sample count.
                position = SnapForward(snapToCrossing, GetLoopSettings().GetFadeLength(), GetSamples().Length);
            }
            else
            {
                // Moving back stops at start plus margin when margin is zero or more, otherwise at
                // the loop end; with start 200 and margin 10 the fade length cannot drop below
                // 210.
                int limit = ((margin >= 0) ? (GetLoopSettings().GetStart() + margin) : GetLoopSettings().GetEnd());
                position = SnapBackward(snapToCrossing, GetLoopSettings().GetFadeLength(), limit);
            }
            if (GetLoopSettings().GetFadeLength() != position)
            {
                GetLoopSettings().SetFadeLength(position);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records a crossing for each adjacent pair whose signs differ or that move off zero, at
        /// the index of the second value. The list therefore comes out in ascending order, which
        /// both snap searches rely on. For example, -0.2 then 0.3 at indexes 4 and 5 gives a rising
        /// crossing at 5, 0 then 0.5 also counts as rising, and 0 then 0 gives nothing.
        /// </summary>
        private void FindZeroCrossings()
        {
            System.Collections.Generic.List<Sample.ZeroCrossing> list = new System.Collections.Generic.List<Sample.ZeroCrossing>();
            for (int i = 0; i < GetSamples().Length - 1; i++)
            {
                float current = GetSamples()[i];
                float next = GetSamples()[i + 1];
                if ((current < 0f && next >= 0f) || (current <= 0f && next > 0f))
                {
                    list.Add(new Sample.ZeroCrossing
                    {
                        position = i + 1,
                        direction = Sample.ZeroCrossing.CrossingDirection.Rising
                    });
                }
                else if ((current > 0f && next <= 0f) || (current >= 0f && next < 0f))
                {
                    list.Add(new Sample.ZeroCrossing
                    {
                        position = i + 1,
                        direction = Sample.ZeroCrossing.CrossingDirection.Falling
                    });
                }
            }
            SetCrossings(list.ToArray());
        }

        /// <summary>
        /// Scans from the end for the nearest crossing strictly before the position, or takes the
        /// limit when there is none; without snapping it steps back one sample. With crossings 10,
        /// 40 and 90, position 50 and limit 0 give 40, and position 5 gives 0. The result is never
        /// below the limit.
        /// </summary>
        private int SnapBackward(bool snapToCrossing, int position, int limit)
        {
            if (snapToCrossing)
            {
                // Crossings are computed once and cached until the samples change.
                if (GetCrossings() == null)
                {
                    FindZeroCrossings();
                }
                bool found = false;
                for (int i = GetCrossings().Length - 1; i >= 0; i--)
                {
                    if (GetCrossings()[i].position < position)
                    {
                        position = GetCrossings()[i].position;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    position = limit;
                }
            }
            else
            {
                position--;
            }
            return System.Math.Max(position, limit);
        }

        /// <summary>
        /// Mirrors SnapBackward: takes the first crossing strictly after the position or else the
        /// limit, or steps forward one, and never returns more than the limit. With crossings 10,
        /// 40 and 90, position 50 and limit 80, the crossing 90 is found and then capped to 80.
        /// </summary>
        private int SnapForward(bool snapToCrossing, int position, int limit)
        {
            if (snapToCrossing)
            {
                if (GetCrossings() == null)
                {
                    FindZeroCrossings();
                }
                bool found = false;
                for (int i = 0; i < GetCrossings().Length; i++)
                {
                    if (GetCrossings()[i].position > position)
                    {
                        position = GetCrossings()[i].position;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    position = limit;
                }
            }
            else
            {
                position++;
            }
            return System.Math.Min(position, limit);
        }

        /// <summary>
        /// Starts with an empty working buffer rather than null, so length reads work. The original
        /// samples stay null until loaded, which makes CopyAndScale without a source do nothing.
        /// The loop point begins at index -1 with kind None.
        /// </summary>
        public Sample()
        {
            name = StringResources.GetText138();
            loopSettings = new Sample.LoopSettings();
            loopEnabled = true;
            ampEnvelope = NoteConverter.GetNote(64);
            filterEnvelope = NoteConverter.GetNote(64);
            blockSize = 64;
            decay = 0.98f;
            samples = new float[0];
            Sample.LoopPoint point = default(Sample.LoopPoint);
            point.SetIndex(-1);
            point.SetKind(Sample.LoopMode.None);
            loopPoint = point;
        }
    }
}
