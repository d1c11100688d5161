using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Acoustics
{
	/// <summary>
	/// A round knob with its caption drawn above it. The value is an int between the minimum and
	/// the maximum; the user changes it by dragging the mouse up or down, with the mouse wheel,
	/// with the arrow keys (small step) and with PageUp/PageDown (large step), unless the knob is
	/// read only. Every change of value raises the value-changed handlers, including changes made
	/// by SetValue, SetMinimum and SetMaximum.
	/// </summary>
	[DesignerCategory("")]
	public class KnobControl : Control
	{
		// The minimum sits at 135 degrees (clockwise from the positive x axis), the maximum 270
		// degrees further on.
		private const float StartAngle = 135f;
		private const float SweepAngle = 270f;
		private const int TickCount = 11;

		private string title = string.Empty;
		private string unit;
		private int minimum = 0;
		private int maximum = 127;
		private int value = 0;
		private int step = 1;
		private int largeStep = 10;
		private bool bipolar;
		private bool readOnly;
		private bool showScale;
		private bool showValue = true;
		private float labelSize = Control.DefaultFont.Size;

		private bool hovering;
		private bool dragging;
		private int dragStartY;
		private int dragStartValue;

		private ToolTip toolTip = new ToolTip();
		private EventHandler valueChanged;
		private EventHandler<FormatEventArgs> formatValue;

		/// <summary>
		/// Carries the value to the format handlers. A handler that calls SetText replaces the
		/// default value text.
		/// </summary>
		public class FormatEventArgs : EventArgs
		{
			private readonly int value;
			private string text;

			internal FormatEventArgs(int value)
			{
				this.value = value;
			}

			/// <summary>Returns the value to format.</summary>
			public int GetValue()
			{
				return value;
			}

			/// <summary>Sets the text to show for the value.</summary>
			public void SetText(string text)
			{
				this.text = text;
			}

			/// <summary>Returns the text set by a handler, or null when none was set.</summary>
			internal string GetText()
			{
				return text;
			}
		}

		/// <summary>Creates a knob with the range 0 to 127 and the value 0.</summary>
		public KnobControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
				| ControlStyles.Selectable, true);
			TabStop = true;
		}

		/// <summary>Sets the caption drawn above the knob.</summary>
		public void SetTitle(string title)
		{
			this.title = title ?? string.Empty;
			Invalidate();
		}

		/// <summary>Sets the step used by the arrow keys, the wheel and dragging.</summary>
		public void SetStep(int step)
		{
			this.step = Math.Max(1, step);
		}

		/// <summary>Sets the step used by PageUp and PageDown.</summary>
		public void SetLargeStep(int largeStep)
		{
			this.largeStep = Math.Max(1, largeStep);
		}

		/// <summary>
		/// Sets the minimum. The maximum is raised to it if lower, and the value is clamped into
		/// the new range, which raises the value-changed handlers if it moves.
		/// </summary>
		public void SetMinimum(int minimum)
		{
			this.minimum = minimum;
			if (maximum < minimum)
			{
				maximum = minimum;
			}
			ApplyValue(value);
			Invalidate();
		}

		/// <summary>
		/// Sets the maximum. The minimum is lowered to it if higher, and the value is clamped into
		/// the new range, which raises the value-changed handlers if it moves.
		/// </summary>
		public void SetMaximum(int maximum)
		{
			this.maximum = maximum;
			if (minimum > maximum)
			{
				minimum = maximum;
			}
			ApplyValue(value);
			Invalidate();
		}

		/// <summary>
		/// Sets the value, clamped to the range. Raises the value-changed handlers if it changes,
		/// also while the knob is read only.
		/// </summary>
		public void SetValue(int value)
		{
			ApplyValue(value);
		}

		/// <summary>Returns the value.</summary>
		public int GetValue()
		{
			return value;
		}

		/// <summary>Sets whether the value arc starts from the middle of the range.</summary>
		public void SetBipolar(bool bipolar)
		{
			this.bipolar = bipolar;
			Invalidate();
		}

		/// <summary>Sets whether the user is kept from changing the value.</summary>
		public void SetReadOnly(bool readOnly)
		{
			this.readOnly = readOnly;
			dragging = false;
		}

		/// <summary>Sets whether tick marks are drawn around the knob.</summary>
		public void SetShowScale(bool showScale)
		{
			this.showScale = showScale;
			Invalidate();
		}

		/// <summary>
		/// Sets whether the value text is drawn under the knob. While off, the text is shown as the
		/// tooltip of the knob instead.
		/// </summary>
		public void SetShowValue(bool showValue)
		{
			this.showValue = showValue;
			UpdateToolTip();
			Invalidate();
		}

		/// <summary>Sets the font size, in points, of the caption and the value text.</summary>
		public void SetLabelSize(float labelSize)
		{
			if (labelSize > 0f)
			{
				this.labelSize = labelSize;
				Invalidate();
			}
		}

		/// <summary>Sets the text appended to the default value text; null for none.</summary>
		public void SetUnit(string unit)
		{
			this.unit = unit;
			UpdateToolTip();
			Invalidate();
		}

		/// <summary>Adds a handler raised on every change of the value.</summary>
		public void AddValueChanged(EventHandler handler)
		{
			valueChanged += handler;
		}

		/// <summary>Adds a handler that may replace the text shown for the value.</summary>
		public void AddFormatValue(EventHandler<FormatEventArgs> handler)
		{
			formatValue += handler;
			UpdateToolTip();
			Invalidate();
		}

		/// <summary>Clamps the value to the range, stores it and raises the handlers if it moved.</summary>
		private void ApplyValue(int newValue)
		{
			newValue = Math.Max(minimum, Math.Min(maximum, newValue));
			if (newValue == value)
			{
				return;
			}
			value = newValue;
			UpdateToolTip();
			Invalidate();
			if (valueChanged != null)
			{
				valueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>Applies a value coming from the mouse or the keyboard.</summary>
		private void ApplyUserValue(int newValue)
		{
			if (!readOnly && Enabled)
			{
				ApplyValue(newValue);
			}
		}

		/// <summary>Returns the text for the value, from the format handlers or the default.</summary>
		private string GetValueText()
		{
			FormatEventArgs args = new FormatEventArgs(value);
			if (formatValue != null)
			{
				formatValue(this, args);
			}
			string text = args.GetText();
			if (text != null)
			{
				return text;
			}
			return value.ToString(CultureInfo.CurrentCulture) + (unit ?? string.Empty);
		}

		/// <summary>
		/// Shows the value text as the tooltip while the value is not drawn. The text is only
		/// formatted while the mouse is over the knob, the one time the tooltip can appear.
		/// </summary>
		private void UpdateToolTip()
		{
			if (toolTip != null && hovering)
			{
				toolTip.SetToolTip(this, showValue ? string.Empty : GetValueText());
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int delta;
			switch (e.KeyCode)
			{
				case Keys.Up:
				case Keys.Right:
					delta = step;
					break;
				case Keys.Down:
				case Keys.Left:
					delta = -step;
					break;
				case Keys.PageUp:
					delta = largeStep;
					break;
				case Keys.PageDown:
					delta = -largeStep;
					break;
				default:
					return;
			}
			ApplyUserValue(value + delta);
			e.Handled = true;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (CanFocus)
			{
				Focus();
			}
			if (e.Button == MouseButtons.Left && !readOnly && Enabled)
			{
				dragging = true;
				dragStartY = e.Y;
				dragStartValue = value;
				Capture = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragging)
			{
				// Each pixel of upward movement adds one step.
				ApplyUserValue(dragStartValue + (dragStartY - e.Y) * step);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (dragging)
			{
				dragging = false;
				Capture = false;
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (e.Delta != 0)
			{
				ApplyUserValue(value + Math.Sign(e.Delta) * step);
			}
			HandledMouseEventArgs handled = e as HandledMouseEventArgs;
			if (handled != null)
			{
				handled.Handled = true;
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// The text is set before the base raises MouseEnter, so the tooltip sees it.
			hovering = true;
			UpdateToolTip();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			hovering = false;
			base.OnMouseLeave(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			dragging = false;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			Color textColor = Enabled ? ForeColor : SystemColors.GrayText;
			Color arcColor = Enabled ? Color.SteelBlue : SystemColors.GrayText;
			Color lineColor = Enabled ? SystemColors.ControlDarkDark : SystemColors.GrayText;

			using (Font font = new Font(Font.FontFamily, labelSize, FontStyle.Regular, GraphicsUnit.Point))
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			using (SolidBrush textBrush = new SolidBrush(textColor))
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;

				int textHeight = font.Height;
				g.DrawString(title, font, textBrush, new RectangleF(0, 0, Width, textHeight), format);

				int top = textHeight + 2;
				int bottom = Height - (showValue ? textHeight + 2 : 2);
				if (showValue)
				{
					g.DrawString(GetValueText(), font, textBrush, new RectangleF(0, bottom, Width, textHeight), format);
				}

				// The outer radius holds the value arc; the ticks, if shown, sit outside it.
				float outer = Math.Min(Width - 4, bottom - top) / 2f - (showScale ? 5f : 0f);
				if (outer < 6f)
				{
					return;
				}
				float cx = Width / 2f;
				float cy = (top + bottom) / 2f;
				float body = outer - 4f;

				if (showScale)
				{
					using (Pen tickPen = new Pen(lineColor))
					{
						for (int i = 0; i < TickCount; i++)
						{
							double angle = (StartAngle + SweepAngle * i / (TickCount - 1)) * Math.PI / 180.0;
							float cos = (float)Math.Cos(angle);
							float sin = (float)Math.Sin(angle);
							g.DrawLine(tickPen, cx + cos * (outer + 2f), cy + sin * (outer + 2f),
								cx + cos * (outer + 5f), cy + sin * (outer + 5f));
						}
					}
				}

				RectangleF arcRect = new RectangleF(cx - outer, cy - outer, outer * 2f, outer * 2f);
				using (Pen trackPen = new Pen(SystemColors.ControlDark, 3f))
				{
					g.DrawArc(trackPen, arcRect, StartAngle, SweepAngle);
				}

				float fraction = maximum > minimum ? (float)(value - minimum) / (maximum - minimum) : 0f;
				float arcStart = bipolar ? StartAngle + SweepAngle / 2f : StartAngle;
				float arcSweep = bipolar ? SweepAngle * (fraction - 0.5f) : SweepAngle * fraction;
				if (Math.Abs(arcSweep) >= 0.5f)
				{
					using (Pen arcPen = new Pen(arcColor, 3f))
					{
						g.DrawArc(arcPen, arcRect, arcStart, arcSweep);
					}
				}

				RectangleF bodyRect = new RectangleF(cx - body, cy - body, body * 2f, body * 2f);
				using (SolidBrush bodyBrush = new SolidBrush(SystemColors.Control))
				using (Pen bodyPen = new Pen(lineColor))
				{
					g.FillEllipse(bodyBrush, bodyRect);
					g.DrawEllipse(bodyPen, bodyRect);
				}

				double pointer = (StartAngle + SweepAngle * fraction) * Math.PI / 180.0;
				using (Pen pointerPen = new Pen(Enabled ? ForeColor : SystemColors.GrayText, 2f))
				{
					g.DrawLine(pointerPen, cx + (float)Math.Cos(pointer) * body * 0.25f, cy + (float)Math.Sin(pointer) * body * 0.25f,
						cx + (float)Math.Cos(pointer) * (body - 1f), cy + (float)Math.Sin(pointer) * (body - 1f));
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && toolTip != null)
			{
				toolTip.Dispose();
				toolTip = null;
			}
			base.Dispose(disposing);
		}
	}
}
