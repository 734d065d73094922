using System;
using System.Drawing;
using System.Windows.Forms;
using Rendario.Chess.Gamer;

namespace Rendario.Controls
{
	/// <summary>
	/// Shows a game as elements: the start, each move up to MaxCounter with its number, and the
	/// text comments after their moves, each comment on lines of its own. Wrapped to the width,
	/// scrolled vertically; a click selects the element under it. The game is only read, never
	/// moved.
	/// </summary>
	public class Notation : System.Windows.Forms.Control
	{
		private const string StartText = "Start";
		// Space around and between elements
		private const int Gap = 3;

		private Nota gamer = null;
		private int maxCounter = 0;
		private SelectableElementCollection elements;
		private VScrollBar scrollBar;

		public SelectableElementCollection Elements
		{
			get { return elements; }
		}

		/// <summary>
		/// Setting it shows the start element only (MaxCounter 0).
		/// </summary>
		public Nota Gamer
		{
			get { return gamer; }
			set { SetGamer(value, 0); }
		}

		/// <summary>
		/// The last move shown; setting it builds the elements again.
		/// </summary>
		public int MaxCounter
		{
			get { return maxCounter; }
			set
			{
				maxCounter = value;
				Build();
			}
		}

		/// <summary>
		/// The counter of the selected move, -1 when none; setting it selects that move's element.
		/// </summary>
		public int SelectedCounter
		{
			get
			{
				MoveElement el = elements.SelectedElement as MoveElement;
				return el == null ? -1 : el.Counter;
			}
			set
			{
				Element found = null;
				foreach (Element el in elements)
					if (el is MoveElement && ((MoveElement) el).Counter == value)
						found = el;
				elements.SelectedElement = found;
			}
		}

		public Notation()
		{
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			elements = new SelectableElementCollection();
			elements.SelectedChanged += new EventHandler(elements_SelectedChanged);
			scrollBar = new VScrollBar();
			scrollBar.Dock = DockStyle.Right;
			scrollBar.ValueChanged += new EventHandler(scrollBar_ValueChanged);
			Controls.Add(scrollBar);
		}

		public void SetGamer(Nota nota, int maxCounter)
		{
			gamer = nota;
			this.maxCounter = maxCounter;
			Build();
		}

		public void ScrollToBegin()
		{
			scrollBar.Value = 0;
		}

		/// <summary>
		/// Lays the elements out again for the present size.
		/// </summary>
		public void Reset()
		{
			int width = ClientSize.Width - scrollBar.Width;
			int lineHeight = Font.Height + 2;
			int x = Gap;
			int y = Gap;
			Graphics g = CreateGraphics();
			foreach (Element el in elements)
			{
				if (el is MoveElement)
				{
					int w = (int) g.MeasureString(el.Text, Font).Width + 1;
					if (x > Gap && x + w > width - Gap)
					{
						x = Gap;
						y += lineHeight;
					}
					el.Bounds = new Rectangle(x, y, w, lineHeight);
					x += w + Gap;
				}
				else
				{
					if (x > Gap) y += lineHeight;
					int h = (int) g.MeasureString(el.Text, Font, width - 2 * Gap).Height + 2;
					el.Bounds = new Rectangle(Gap, y, width - 2 * Gap, h);
					x = Gap;
					y += h;
				}
			}
			g.Dispose();
			if (x > Gap) y += lineHeight;

			// The scroll value runs from 0 to the content height less the visible height.
			int page = Math.Max(1, ClientSize.Height);
			scrollBar.Maximum = Math.Max(y + Gap, page) - 1;
			scrollBar.LargeChange = page;
			scrollBar.SmallChange = lineHeight;
			scrollBar.Enabled = y + Gap > page;
			if (scrollBar.Value > scrollBar.Maximum - page + 1)
				scrollBar.Value = scrollBar.Maximum - page + 1;
			if (elements.SelectedElement != null)
				ScrollTo(elements.SelectedElement);
			Invalidate();
		}

		/// <summary>
		/// The start element, then each move up to MaxCounter and the text comments of each node.
		/// A move gets its number when it is the first or follows a comment.
		/// </summary>
		private void Build()
		{
			elements.BlockEvents = true;
			elements.Clear();
			if (gamer != null)
			{
				elements.Add(new MoveElement(0, StartText));
				AddComments(0);
				bool first = true;
				for (int k = 1; k <= maxCounter; k++)
				{
					elements.Add(new MoveElement(k, gamer.AnnotatedMoveString(k, k - 1 + gamer.StartPlayer, first)));
					first = AddComments(k);
				}
			}
			elements.BlockEvents = false;
			Reset();
		}

		private bool AddComments(int node)
		{
			bool added = false;
			int count = gamer.AntGetCommentCount(node);
			for (int j = 0; j < count; j++)
				if (gamer.AntGetType(node, j) == 0)
				{
					elements.Add(new Element(gamer.AntGetComment(node, j)));
					added = true;
				}
			return added;
		}

		private void ScrollTo(Element el)
		{
			int top = scrollBar.Value;
			int page = ClientSize.Height;
			if (el.Bounds.Top < top)
				scrollBar.Value = el.Bounds.Top;
			else if (el.Bounds.Bottom > top + page)
				scrollBar.Value = Math.Min(el.Bounds.Bottom - page, scrollBar.Maximum - scrollBar.LargeChange + 1);
		}

		private void elements_SelectedChanged(object sender, EventArgs e)
		{
			if (elements.SelectedElement != null)
				ScrollTo(elements.SelectedElement);
			Invalidate();
		}

		private void scrollBar_ValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Reset();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			elements.TryToSelect(e.X, e.Y + scrollBar.Value);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			int top = scrollBar.Value;
			SolidBrush textBrush = new SolidBrush(ForeColor);
			SolidBrush selectedBrush = new SolidBrush(SystemColors.Highlight);
			SolidBrush selectedTextBrush = new SolidBrush(SystemColors.HighlightText);
			foreach (Element el in elements)
			{
				Rectangle r = el.Bounds;
				r.Offset(0, -top);
				if (r.Bottom < 0 || r.Top > ClientSize.Height) continue;
				Brush brush = textBrush;
				if (el.Selected)
				{
					g.FillRectangle(selectedBrush, r);
					brush = selectedTextBrush;
				}
				else if (!(el is MoveElement))
					brush = Brushes.DarkGreen;
				g.DrawString(el.Text, Font, brush, new RectangleF(r.X, r.Y + 1, r.Width, r.Height));
			}
			textBrush.Dispose();
			selectedBrush.Dispose();
			selectedTextBrush.Dispose();
		}
	}
}
