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

		public void SetWaveform(float[] data)
		{
			waveform = data;
			BuildPath(waveformPath, waveform);

			Refresh();
		}

		public void ClearEnvelope()
		{
			envelope = null;
			envelopePath.Reset();

			Refresh();
		}

		public void SetEnvelope(float[] data)
		{
			envelope = data;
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

		protected override void Dispose(bool disposing)
		{
			if (disposing)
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
			base.Dispose(disposing);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
	        BuildPath(waveformPath, waveform);
		    // Both envelope passes must run in this order, because only the first one resets
		    // envelopePath.
		    BuildPath(envelopePath, envelope);
		    BuildPath(envelopePath, envelope, true);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics graph = e.Graphics;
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

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Do nothing. Prevents background from being cleared.
		}

		/// <summary>
		/// Unless mirrored the path is reset first. When mirrored the trace is appended mirrored and
		/// reversed. A null array or one of fewer than two values leaves the path empty or unchanged.
		/// </summary>
		private void BuildPath(GraphicsPath path, float[] data, bool mirrored = false)
		{
			if (!mirrored)
			{
				path.Reset();
			}

			if (data == null || data.Length < 2)
			{
				return;
			}

			int count = data.Length;
			int width = Width - 2;
			int height = Height - 2;
			// Both are halves of the drawable height, using integer division. A height of 169
			// gives height 167 and a half-height of 83.
			float center = height / 2;
			float scale = height / 2;

			// This remembers the last point for your first AddLine call.
			PointF last = new PointF();
			if (mirrored)
			{
				scale *= -1;
				last = path.GetLastPoint();
			}

			// If we have more entities than pixels, we have to calibrate them together.
			// Otherwise some entities might be lost
			if (width < data.Length)
			{
				// Calculate the entities per pixel.
				int perPixel = (count + width - 1) / width;

				float low = float.MaxValue;
				float high = float.MinValue;
				int inGroup = 0; // the current entity
				int pixel = 0; // the current pixel

	            // To keep a smooth wave around the center line, we add space to the left,
				// so the center of the wave is perfectly on the center entity.
	            int columns = count / perPixel;
				// Centres the used columns. For example, 1000 samples over 398 columns gives
				// groups of 3, 333 columns used, and an offset of 1 + 65 / 2 = 33.
				int firstColumn = 1 + (width - columns) / 2;
	            if (mirrored)
	            {
	                // The reverse pass starts from the right-hand edge and steps left as pixel
	                // decreases.
	                firstColumn = width - firstColumn;
	            }

	            for (int i = 0; i < count; i++)
				{
					// find the high and low points in the group
					if (inGroup < perPixel)
					{
						int index = mirrored ? count - 1 - i : i;

						// Values are negated because screen Y grows downward, so positive samples
						// are drawn above the centre.
						low = Math.Min(low, data[index] * -1);
						high = Math.Max(high, data[index] * -1);

						// on to the next x value
						inGroup++;
					}

					// A group is flushed when it is full or the samples run out, so a short final
					// group is still drawn.
					if (inGroup >= perPixel || i + 1 >= count)
					{
						// fit the signal in our display
						low = BinaryUtil.Clamp(low, -1, 1);
						PointF lowPoint = new PointF(firstColumn + pixel, center + low * scale);

						high = BinaryUtil.Clamp(high, -1, 1);
						PointF highPoint = new PointF(firstColumn + pixel, center + high * scale);

						if (pixel != 0)
						{
							path.AddLine(last, lowPoint);
						}

						last = lowPoint;
						// A vertical min-to-max stroke is added only when the spread exceeds half
						// a pixel.
						if (Math.Abs(lowPoint.Y - highPoint.Y) > 0.5f)
						{
							path.AddLine(last, highPoint);
							last = highPoint;
						}

						// reset temp values for next equation
						low = float.MaxValue;
						high = float.MinValue;
						inGroup = 0;
						pixel += mirrored ? -1 : 1;
					}
				}

				return;
			}

			// The total space we can fill with wave.
			int step = width / (count - 1);
			// Whole pixels per step keep the points evenly spaced. For example, 100 samples over
			// 398 columns gives 4 per step, 396 used, and an offset of 2.
			int span = step * (count - 1);

			// To keep a smooth wave around the center line, we add space to the left,
			// so the center of the wave is perfectly on the center entity.
			int origin = 1 + (width - span) / 2;
	        if (mirrored)
	        {
	            origin = width - origin;
	        }

	        for (int i = 0; i < count; i++)
			{
				int index = mirrored ? count - 1 - i : i;

				// flip the wave, so it's properly drawn, hence the "-1"
				float value = BinaryUtil.Clamp(data[index] * -1, -1, 1);
				int x = i * step * (mirrored ? -1 : 1);
				PointF point = new PointF(origin + x, center + value * scale);

				if (i != 0)
				{
					path.AddLine(last, point);
				}

				last = point;
			}
		}
	}
}
