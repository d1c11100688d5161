using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Acoustics
{
	/// <summary>
	/// Draws a waveform line and an optional filled envelope.
	/// </summary>
	[DesignerCategory("")]
	public class WaveformView : Control
	{
		private float[] waveform;
		private float[] envelope;
		private bool fillEnabled;

		private Color lineColor = Color.FromArgb(180, 25, 130);
		private Color fillColor = Color.FromArgb(160, 70, 130, 180);
		private Color gridColor = Color.DimGray;
		private GraphicsPath waveformPath = new GraphicsPath();
		private GraphicsPath envelopePath = new GraphicsPath();

		public WaveformView()
		{
			// Turn on the double buffering.
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			waveformPath.Reset();
			envelopePath.Reset();
		}

		public Color LineColor
		{
			get { return lineColor; }
			set
			{
				lineColor = value;
				Refresh();
			}
		}

		public Color FillColor
		{
			get { return fillColor; }
			set
			{
				fillColor = value;
				Refresh();
			}
		}

		public Color GridColor
		{
			get { return gridColor; }
			set
			{
				gridColor = value;
				Refresh();
			}
		}

		public bool FillEnabled
		{
			get { return fillEnabled; }
			set
			{
				fillEnabled = value;
				Refresh();
			}
		}

		public void ClearWaveform()
		{
			waveform = null;
			waveformPath.Reset();

			Refresh();
		}

		public void SetWaveform(float[] aa)
		{
			waveform = aa;
			BuildPath(waveformPath, waveform);

			Refresh();
		}

		public void ClearEnvelope()
		{
			envelope = null;
			envelopePath.Reset();

			Refresh();
		}

		public void SetEnvelope(float[] aa)
		{
			envelope = aa;
			BuildPath(envelopePath, envelope);
			// The first pass resets the path and traces the envelope left to right. The second
			// pass appends a flipped copy traced right to left, so the filled shape is mirrored
			// around the centre line.
			BuildPath(envelopePath, envelope, true);

			Refresh();
		}

		protected override Size DefaultSize
		{
			get { return new Size(400, 169); }
		}

		protected override void Dispose(bool aa)
		{
			if (aa)
			{
				if (waveformPath != null)
				{
					waveformPath.Dispose();
					waveformPath = null;
				}
				if (envelopePath != null)
				{
					envelopePath.Dispose();
					envelopePath = null;
				}
			}
			base.Dispose(aa);
		}

		protected override void OnResize(EventArgs aa)
		{
			base.OnResize(aa);
	        BuildPath(waveformPath, waveform);
		    // Both envelope passes must run in this order, because only the first one resets
		    // envelopePath.
		    BuildPath(envelopePath, envelope);
		    BuildPath(envelopePath, envelope, true);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs aa)
		{
			base.OnPaint(aa);

			Graphics graph = aa.Graphics;
			graph.SmoothingMode = SmoothingMode.AntiAlias;
			graph.PixelOffsetMode = PixelOffsetMode.None;

			Pen clearPen = new Pen(this.BackColor);
			Pen centerPen = new Pen(this.gridColor);
			Pen borderPen = new Pen(Color.LightGray);
			Pen linePen = new Pen(lineColor) { LineJoin = LineJoin.Round };

			// OnPaintBackground is empty, so this Clear is the only thing that erases the previous
			// frame.
			graph.Clear(this.BackColor);
			graph.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);
			graph.DrawLine(centerPen, 1, Height / 2, Width - 2, Height / 2);

			// The line is drawn before the fill, so a translucent fill colour sits over the
			// waveform.
			graph.DrawPath(linePen, waveformPath);

			if (fillEnabled)
			{
				SolidBrush areaBrush = new SolidBrush(fillColor);
				graph.FillPath(areaBrush, envelopePath);
				areaBrush.Dispose();
			}

			clearPen.Dispose();
			centerPen.Dispose();
			borderPen.Dispose();
			linePen.Dispose();
		}

		protected override void OnPaintBackground(PaintEventArgs aa)
		{
			// Do nothing. Prevents background from being cleared.
		}

		/// <summary>
		/// With ac false the path is reset first. With ac true the trace is appended mirrored and
		/// reversed. A null array or one of fewer than two values leaves the path empty or unchanged.
		/// </summary>
		private void BuildPath(GraphicsPath aa, float[] ab, bool ac = false)
		{
			if (!ac)
			{
				aa.Reset();
			}

			if (ab == null || ab.Length < 2)
			{
				return;
			}

			int ad = ab.Length;
			int ae = Width - 2;
			int bb = Height - 2;
			// Both are halves of the drawable height, using integer division. A height of 169
			// gives bb 167 and a half-height of 83.
			float af = bb / 2;
			float ag = bb / 2;

			// This remembers the last point for your first AddLine call.
			PointF ah = new PointF();
			if (ac)
			{
				ag *= -1;
				ah = aa.GetLastPoint();
			}

			// If we have more entities than pixels, we have to calibrate them together.
			// Otherwise some entities might be lost
			if (ae < ab.Length)
			{
				// Calculate the entities per pixel.
				int ai = (ad + ae - 1) / ae;

				float aj = float.MaxValue;
				float ak = float.MinValue;
				int al = 0; // the current entity
				int am = 0; // the current pixel

	            // To keep a smooth wave around the center line, we add space to the left,
				// so the center of the wave is perfectly on the center entity.
	            int an = ad / ai;
				// Centres the used columns. For example, 1000 samples over 398 columns gives
				// groups of 3, 333 columns used, and an offset of 1 + 65 / 2 = 33.
				int ao = 1 + (ae - an) / 2;
	            if (ac)
	            {
	                // The reverse pass starts from the right-hand edge and steps left as am
	                // decreases.
	                ao = ae - ao;
	            }

	            for (int ap = 0; ap < ad; ap++)
				{
					// find the high and low points in the group
					if (al < ai)
					{
						int aq = ac ? ad - 1 - ap : ap;

						// Values are negated because screen Y grows downward, so positive samples
						// are drawn above the centre.
						aj = Math.Min(aj, ab[aq] * -1);
						ak = Math.Max(ak, ab[aq] * -1);

						// on to the next x value
						al++;
					}

					// A group is flushed when it is full or the samples run out, so a short final
					// group is still drawn.
					if (al >= ai || ap + 1 >= ad)
					{
						// fit the signal in our display
						aj = BinaryUtil.Clamp(aj, -1, 1);
						PointF ar = new PointF(ao + am, af + aj * ag);

						ak = BinaryUtil.Clamp(ak, -1, 1);
						PointF @as = new PointF(ao + am, af + ak * ag);

						if (am != 0)
						{
							aa.AddLine(ah, ar);
						}

						ah = ar;
						// A vertical min-to-max stroke is added only when the spread exceeds half
						// a pixel.
						if (Math.Abs(ar.Y - @as.Y) > 0.5f)
						{
							aa.AddLine(ah, @as);
							ah = @as;
						}

						// reset temp values for next equation
						aj = float.MaxValue;
						ak = float.MinValue;
						al = 0;
						am += ac ? -1 : 1;
					}
				}

				return;
			}

			// The total space we can fill with wave.
			int at = ae / (ad - 1);
			// Whole pixels per step keep the points evenly spaced. For example, 100 samples over
			// 398 columns gives 4 per step, 396 used, and an offset of 2.
			int au = at * (ad - 1);

			// To keep a smooth wave around the center line, we add space to the left,
			// so the center of the wave is perfectly on the center entity.
			int av = 1 + (ae - au) / 2;
	        if (ac)
	        {
	            av = ae - av;
	        }

	        for (int aw = 0; aw < ad; aw++)
			{
				int ax = ac ? ad - 1 - aw : aw;

				// flip the wave, so it's properly drawn, hence the "-1"
				float ay = BinaryUtil.Clamp(ab[ax] * -1, -1, 1);
				int az = aw * at * (ac ? -1 : 1);
				PointF ba = new PointF(av + az, af + ay * ag);

				if (aw != 0)
				{
					aa.AddLine(ah, ba);
				}

				ah = ba;
			}
		}
	}
}
