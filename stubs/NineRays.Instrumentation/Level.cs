// A small stand-in written for this project for the NineRays.Instrumentation control library,
// which cannot be had here.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace NineRays.Instrumentation
{
	/// <summary>
	/// A horizontal bar of Divisions segments, BarWidth thick, filled from the left up to Value
	/// (0..100 here). Ticks, labels and the value are drawn above or below the bar as their
	/// positions say; unless IsIndicatorOnly, a thumb marks Value.
	/// </summary>
	public class Level : System.Windows.Forms.Control
	{
		// Room left and right of the bar for the thumb and the end labels.
		protected const int sideMargin = 15;

		protected double minimum = 0;
		protected double maximum = 100;
		protected double current = 0;
		protected string[] labels = new string[] { "0", "100" };
		protected Size sliderSize = new Size(8, 16);
		protected int scaleWidth = 4;

		private int barWidth = 10;
		private int divisions = 10;
		private bool isIndicatorOnly = false;
		private ColorSection[] activeColorSection = null;
		private ColorSection[] inactiveColorSection = null;
		private SliderElementsPosition ticksPosition = SliderElementsPosition.None;
		private SliderElementsPosition valuePosition = SliderElementsPosition.None;
		private SliderElementsPosition labelsPosition = SliderElementsPosition.None;

		public Level()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// Kept within the range; a change repaints and goes to OnValueChanged.
		/// </summary>
		public double Value
		{
			get { return current; }
			set
			{
				double v = value;
				if (v < minimum)
					v = minimum;
				if (v > maximum)
					v = maximum;
				if (v == current)
					return;
				current = v;
				Invalidate();
				OnValueChanged(EventArgs.Empty);
			}
		}

		public int BarWidth
		{
			get { return barWidth; }
			set { barWidth = value; Invalidate(); }
		}

		public int Divisions
		{
			get { return divisions; }
			set { divisions = value; Invalidate(); }
		}

		public bool IsIndicatorOnly
		{
			get { return isIndicatorOnly; }
			set { isIndicatorOnly = value; Invalidate(); }
		}

		public ColorSection[] ActiveColorSection
		{
			get { return activeColorSection; }
			set { activeColorSection = value; Invalidate(); }
		}

		public ColorSection[] InactiveColorSection
		{
			get { return inactiveColorSection; }
			set { inactiveColorSection = value; Invalidate(); }
		}

		public SliderElementsPosition TicksPosition
		{
			get { return ticksPosition; }
			set { ticksPosition = value; Invalidate(); }
		}

		public SliderElementsPosition ValuePosition
		{
			get { return valuePosition; }
			set { valuePosition = value; Invalidate(); }
		}

		public SliderElementsPosition LabelsPosition
		{
			get { return labelsPosition; }
			set { labelsPosition = value; Invalidate(); }
		}

		protected virtual void OnValueChanged(EventArgs e)
		{
		}

		/// <summary>
		/// The x of value v on the bar.
		/// </summary>
		protected int XOf(double v)
		{
			return sideMargin + (int)((v - minimum) * (Width - 2 * sideMargin) / (maximum - minimum));
		}

		/// <summary>
		/// The colour of the first section whose number is not below v; the sections ascend.
		/// </summary>
		private static Color SectionColor(ColorSection[] sections, double v, Color other)
		{
			if (sections != null)
			{
				for (int i = 0; i < sections.Length; i++)
				{
					if (v <= sections[i].Number)
						return sections[i].Color;
				}
			}
			return other;
		}

		/// <summary>
		/// Takes size pixels off the top or the bottom of the free band for a part drawn at pos
		/// and returns that part's y (-1 for None).
		/// </summary>
		private static int Place(SliderElementsPosition pos, int size, ref int top, ref int bottom)
		{
			if (pos == SliderElementsPosition.TopLeft)
			{
				top += size;
				return top - size;
			}
			if (pos == SliderElementsPosition.BottomLeft)
			{
				bottom -= size;
				return bottom;
			}
			return -1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);

			// From the edges in: value, labels, ticks; the bar in the middle of what is left.
			int top = 0;
			int bottom = Height;
			int valueY = Place(valuePosition, Font.Height, ref top, ref bottom);
			int labelsY = Place(labelsPosition, Font.Height, ref top, ref bottom);
			int ticksY = Place(ticksPosition, scaleWidth, ref top, ref bottom);
			int barY = (top + bottom - barWidth) / 2;

			int left = sideMargin;
			int right = Width - sideMargin;
			int fillX = XOf(current);
			Color textColor = Enabled ? ForeColor : SystemColors.GrayText;
			SolidBrush textBrush = new SolidBrush(textColor);
			Pen pen = new Pen(textColor);
			int i;

			// Each segment leaves a one-pixel gap; its active part ends at Value's x.
			for (i = 0; i < divisions; i++)
			{
				int x0 = left + (right - left) * i / divisions;
				int x1 = left + (right - left) * (i + 1) / divisions - 1;
				double mid = minimum + (maximum - minimum) * (i + 0.5) / divisions;
				int split = Math.Max(x0, Math.Min(fillX, x1));
				SolidBrush brush = new SolidBrush(SectionColor(activeColorSection, mid, Color.Green));
				g.FillRectangle(brush, x0, barY, split - x0, barWidth);
				brush.Dispose();
				brush = new SolidBrush(SectionColor(inactiveColorSection, mid, Color.Gray));
				g.FillRectangle(brush, split, barY, x1 - split, barWidth);
				brush.Dispose();
			}

			if (ticksY >= 0)
			{
				for (i = 0; i <= divisions; i++)
				{
					int x = left + (right - left) * i / divisions;
					g.DrawLine(pen, x, ticksY, x, ticksY + scaleWidth - 1);
				}
			}

			// Labels are spread evenly from the bar's start to its end, each centred on its place;
			// trailing spaces count, so callers can shift a label with them.
			StringFormat format = new StringFormat(StringFormatFlags.MeasureTrailingSpaces);
			if (labelsY >= 0 && labels != null)
			{
				for (i = 0; i < labels.Length; i++)
				{
					int x = left;
					if (labels.Length > 1)
						x = left + (right - left) * i / (labels.Length - 1);
					SizeF size = g.MeasureString(labels[i], Font, new PointF(0, 0), format);
					g.DrawString(labels[i], Font, textBrush, x - size.Width / 2, labelsY, format);
				}
			}

			if (valueY >= 0)
			{
				string text = current.ToString();
				SizeF size = g.MeasureString(text, Font, new PointF(0, 0), format);
				g.DrawString(text, Font, textBrush, fillX - size.Width / 2, valueY, format);
			}

			if (!isIndicatorOnly)
			{
				Rectangle thumb = new Rectangle(fillX - sliderSize.Width / 2,
					barY + barWidth / 2 - sliderSize.Height / 2, sliderSize.Width, sliderSize.Height);
				g.FillRectangle(SystemBrushes.Control, thumb);
				g.DrawRectangle(pen, thumb);
			}

			format.Dispose();
			pen.Dispose();
			textBrush.Dispose();
		}
	}
}
