// A small stand-in written for this project for the NineRays.Instrumentation control library,
// which cannot be had here.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace NineRays.Instrumentation
{
	/// <summary>
	/// A Level with a thumb that the user moves by clicking or dragging along the bar, in steps
	/// of Step within Minimum..Maximum, while enabled. ValueChanged is raised on every change of
	/// Value, also when code sets it.
	/// </summary>
	public class Slider : Level
	{
		private double step = 1;

		public event EventHandler ValueChanged;

		public double Minimum
		{
			get { return minimum; }
			set { minimum = value; Invalidate(); }
		}

		public double Maximum
		{
			get { return maximum; }
			set { maximum = value; Invalidate(); }
		}

		public double Step
		{
			get { return step; }
			set { step = value; }
		}

		public string[] Labels
		{
			get { return labels; }
			set { labels = value; Invalidate(); }
		}

		/// <summary>
		/// The thumb's size.
		/// </summary>
		public Size SliderSize
		{
			get { return sliderSize; }
			set { sliderSize = value; Invalidate(); }
		}

		/// <summary>
		/// The length of the ticks.
		/// </summary>
		public int ScaleWidth
		{
			get { return scaleWidth; }
			set { scaleWidth = value; Invalidate(); }
		}

		protected override void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
				SetValueAt(e.X);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left)
				SetValueAt(e.X);
		}

		/// <summary>
		/// The value under x, rounded to a step from Minimum; Value keeps it within the range.
		/// </summary>
		private void SetValueAt(int x)
		{
			if (!Enabled || IsIndicatorOnly)
				return;
			double v = minimum + (x - sideMargin) * (maximum - minimum) / (Width - 2 * sideMargin);
			Value = minimum + Math.Round((v - minimum) / step) * step;
		}
	}
}
