/*
 * Draws a push button by hand. Mouse down and up set the pressed state, and changes to Image, Text
 * or Enabled all call Invalidate. OnPaint then draws the frame, the centred image (greyed when
 * disabled), and the centred text over it, all shifted one pixel while pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rendario.Controls
{
	/// <summary>
	/// A push button showing its Image in the middle, and its Text over it when one is set.
	/// </summary>
	public class ImageButton : System.Windows.Forms.Control
	{
		private Image image = null;
		/// <summary>
		/// True from mouse down to mouse up; it picks the pushed frame and the one-pixel shift.
		/// </summary>
		private bool pressed = false;

		public Image Image
		{
			get { return image; }
			set
			{
				image = value;
				Invalidate();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			pressed = true;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			pressed = false;
			Invalidate();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// A disabled button always draws as Inactive, even while pressed.
			ControlPaint.DrawButton(g, ClientRectangle, !Enabled ? ButtonState.Inactive : pressed ? ButtonState.Pushed : ButtonState.Normal);
			// The face moves one pixel down and right while pressed.
			int shift = pressed ? 1 : 0;
			if (image != null)
			{
				// For example, a 40-wide button with a 16-wide image gives x = 12, or 13 while
				// pressed.
				int x = (Width - image.Width) / 2 + shift;
				int y = (Height - image.Height) / 2 + shift;
				if (Enabled)
					g.DrawImage(image, new Rectangle(x, y, image.Width, image.Height));
				else
					ControlPaint.DrawImageDisabled(g, image, x, y, BackColor);
			}
			if (Text.Length > 0)
			{
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				SolidBrush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText);
				// The same shift moves the text, so it stays aligned with the image.
				g.DrawString(Text, Font, brush, new RectangleF(shift, shift, Width, Height), sf);
				brush.Dispose();
				sf.Dispose();
			}
		}
	}
}
