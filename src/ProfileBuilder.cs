/*
 * Builds a volume envelope as an array of float samples from four level/rate pairs and a curve
 * setting. Synthesize turns the rates into segment lengths in samples and the levels into target
 * values, then fills attack, decay, rise, sustain and release segments in order, with Shape
 * interpolating each point. The settings are plain properties read only when Synthesize runs, so
 * set them all before calling it.
 */
namespace Acoustics {
    public class ProfileBuilder {
        private int level1;
        private int rate1;
        private int level2;
        private int rate2;
        private int level3;
        private int rate3;
        private int level4;
        private int rate4;
        private int curve;
        public int Level1 {
            get { return level1; }
            set { level1 = value; }
        }
        public int Rate1 {
            get { return rate1; }
            set { rate1 = value; }
        }
        public int Level2 {
            get { return level2; }
            set { level2 = value; }
        }
        public int Rate2 {
            get { return rate2; }
            set { rate2 = value; }
        }
        public int Level3 {
            get { return level3; }
            set { level3 = value; }
        }
        public int Rate3 {
            get { return rate3; }
            set { rate3 = value; }
        }
        public int Level4 {
            get { return level4; }
            set { level4 = value; }
        }
        public int Rate4 {
            get { return rate4; }
            set { rate4 = value; }
        }
        public int Curve {
            get { return curve; }
            set { curve = value; }
        }
        /// <summary>
        /// Length is the total number of samples wanted; the four shaped segments keep their
        /// computed size and sustain takes up whatever is left, down to zero.
        /// </summary>
        public float[] Synthesize(int length) {
            float scale;
            // Rate1 indexes RateTable directly, so it must stay within 0 to 127 or this throws
            // IndexOutOfRangeException.
            float attackLength = (float)RateTable[this.Rate1];
            // Math.Pow of zero with a negative exponent is positive infinity, so a zero base makes
            // scale infinite and the segment length zero.
            scale = 41.244f * (float)System.Math.Pow((double)(this.Level1 < this.Level2 ? this.Rate1 : this.Level1), -0.759);
            attackLength /= scale;
            float decayLength;
            // A rising first step gets no decay segment.
            if (this.Level1 < this.Level2) {
                decayLength = 0f;
            } else {
                if (this.Rate2 < 95) {
                    // For example, Rate2 = 10 gives round(1161.5 * e^0.859) = 2742 before it is
                    // divided by scale.
                    decayLength = (float)System.Math.Round((double)(1161.5f * (float)System.Math.Exp((double)(0.0859f * this.Rate2))));
                } else {
                    decayLength = 3.937682e+06f;
                }
                // Equal Level1 and Level2 give a zero base, so the decay length becomes zero; a
                // difference of 1 gives scale 41.244, so 2742 becomes about 66.5 samples.
                scale = 41.244f * (float)System.Math.Pow((double)(this.Level1 > this.Level2 ? this.Level1 - this.Level2 : this.Level2 - this.Level1), -0.759);
                decayLength /= scale;
            }
            // A rate of zero gives no rise segment; otherwise the length grows exponentially with
            // Rate3.
            float riseLength = this.Rate3 > 0 ? (float)System.Math.Round((double)(1763.5f * (float)System.Math.Exp((double)(0.0837f * this.Rate3)))) : 0f;
            float releaseLength = this.Rate4 > 0 ? (float)System.Math.Round((double)(1763.5f * (float)System.Math.Exp((double)(0.0837f * this.Rate4)))) : 0f;
            // Release always lasts at least 5170 samples, even when Rate4 is zero.
            releaseLength += 5170f;
            // Each level maps through SampleMath.ToDecibels of (128 - level) / 127, divided by
            // -42.08.
            float attackLevel = global::a.SampleMath.ToDecibels((128 - this.Level1) / 127f) / -42.08f;
            // Level2 is raised to at least 3 before it is converted.
            float decayLevel = global::a.SampleMath.ToDecibels((128 - System.Math.Max(this.Level2, 3)) / 127f) / -42.08f;
            float sustainLevel = global::a.SampleMath.ToDecibels((128 - this.Level3) / 127f) / -42.08f;
            // Curve 0 gives steepness 5 and Curve 127 gives 15.
            float riseCurve = this.Curve / 12.7f + 5f;
            // For example, length 20000 with shaped segments summing to 15000 leaves 5000 sustain
            // samples.
            int sustainLength = (int)(length - System.Math.Round((double)(attackLength + decayLength + riseLength + releaseLength), System.MidpointRounding.AwayFromZero));
            if (sustainLength < 0) {
                sustainLength = 0;
            }
            // Each shaped loop runs ceiling(length) times for a fractional length, so the extra 5
            // leaves room for those rounded-up counts.
            float[] samples = new float[(int)(attackLength + decayLength + riseLength + sustainLength + releaseLength + 5f)];
            int index;
            if (samples.Length > 10000) {
                // Integer division: 25000 samples gives factor 2. Sustain is not divided, and the
                // array is sized again from the shortened lengths.
                int factor = samples.Length / 10000;
                attackLength /= factor;
                decayLength /= factor;
                riseLength /= factor;
                releaseLength /= factor;
                samples = new float[(int)(attackLength + decayLength + riseLength + sustainLength + releaseLength + 5f)];
            }
            index = 0;
            // Positions run from 1 / length up to 1, so each segment ends on its target level.
            for (float i = 0f; i < attackLength; i++) {
                // With range -attackLevel and start 0, the Flat formula climbs from 0 toward
                // attackLevel.
                samples[index++] = this.Shape((i + 1f) / attackLength, -attackLevel, 0f, CurveKind.Flat, 0f);
            }
            for (float i = 0f; i < decayLength; i++) {
                // Falls in a straight line from attackLevel to decayLevel.
                samples[index++] = this.Shape((i + 1f) / decayLength, attackLevel - decayLevel, attackLevel, CurveKind.Flat, 0f);
            }
            for (float i = 0f; i < riseLength; i++) {
                // Moves from decayLevel toward sustainLevel, reaching 1 - e^-steepness of the way
                // at the end, about 99.3% at steepness 5.
                samples[index++] = this.Shape((i + 1f) / riseLength, sustainLevel - decayLevel, decayLevel, CurveKind.Rise, riseCurve);
            }
            for (float i = 0f; i < sustainLength; i++) {
                samples[index++] = sustainLevel;
            }
            for (float i = 0f; i < releaseLength; i++) {
                // Simplifies to sustainLevel * e^(-5p), ending near 0.67% of sustainLevel rather
                // than zero.
                samples[index++] = this.Shape((i + 1f) / releaseLength, -sustainLevel, sustainLevel, CurveKind.Rise, 5f);
            }
            return samples;
        }
        /// <summary>
        /// Position runs from 0 to 1; range is the total change for the curved kinds and is
        /// subtracted for Flat.
        /// </summary>
        private float Shape(float position, float range, float start, CurveKind kind = CurveKind.Flat, float steepness = 0f) {
            if (kind == CurveKind.Decay) {
                return (float)(start + System.Math.Exp((double)(-steepness * position)) * range);
            }
            if (kind == CurveKind.Rise) {
                return (float)(start + (1d - System.Math.Exp((double)(-steepness * position))) * range);
            }
            // Flat is a straight line that moves by -range across the segment.
            return start - range * position;
        }
        public double[] RateTable = new double[]{26.09404193, 26.09404193, 26.09404193, 26.09404193, 26.09404193, 26.09404193, 26.09404193, 26.09404193, 26.09404193, 26.09404193, 26.09404193, 55.82574123, 85.55753244, 115.2894645, 145.0215864, 174.7539472, 204.4865956, 234.2195808, 263.9529516, 293.686757, 323.4210461, 353.1558677, 382.8912709, 412.6273046, 442.3640178, 472.1014595, 501.8396787, 531.5787244, 561.3186456, 591.0594913, 620.8013104, 658.7743115, 696.7490812, 734.7257217, 772.7043351, 810.6850234, 848.6678887, 886.6530332, 924.6405591, 962.6305685, 1000.623164, 1078.223979, 1155.836877, 1233.462729, 1311.102409, 1388.756789, 1466.426743, 1544.113145, 1621.81687, 1699.538795, 1777.279796, 2030.035531, 2283.032137, 2536.299909, 2789.869268, 3043.770781, 3298.035172, 3552.693342, 3807.776378, 4063.315571, 4319.342435, 4929.082056, 5542.177906, 6159.069515, 6780.206962, 7406.052241, 8037.080696, 8673.782542, 9316.664477, 9966.251402, 10623.08825, 11806.89596, 13018.62525, 14261.90602, 15540.69559, 16859.33397, 18222.60846, 19635.82989, 21104.92303, 22636.53464, 24238.16349, 26368.12938, 28642.51031, 31084.89016, 33723.6805, 36593.47876, 39736.90644, 43207.1382, 47071.44591, 51416.26783, 56354.62841, 60310.50652, 64712.20959, 69648.38502, 75232.6512, 81613.07415, 88986.31339, 97619.36139, 107884.0995, 120314.4468, 135705.4412, 144573.6634, 154613.3875, 166078.006, 179299.645, 194722.3209, 212953.3947, 234846.2967, 261639.1915, 295199.3218, 338480.6656, 358743.0977, 381561.8917, 407455.0191, 437090.5219, 471345.1057, 511392.5113, 558840.953, 615954.6517, 686026.3083, 774035.8719, 815655.8837, 861997.5779, 913913.2783, 972473.5826, 1.039042015e+06, 1.115382568e+06, 1.203818373e+06};
        private enum CurveKind : int {
            Flat = 0,
            Decay = 1,
            Rise = 2,
        }
    }
}
