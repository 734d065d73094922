/*
 * Shows a palette of board squares in two rows and seven columns, each with a piece image. The
 * user picks one cell by clicking, and Selected reports the pick as a byte code. Drawing is
 * double-buffered: buffer holds the squares, pieces and border built by PrepareBackground. buffer2
 * is buffer plus the red selection frame and the gray hover frame, built by RenderCells, and
 * OnPaint only copies buffer2. PrepareBackground does nothing until both bitmaps and the buffers
 * exist, so it first draws when the constructor loads the pieces.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;

namespace Rendario.Controls
{
	public class BoardSelector : System.Windows.Forms.Control
	{
		public const byte Arrow		=	0x00;
		public const byte Eraser	=	0x10;
		private static Pen blackPen = new Pen(Color.Black);
		private static Pen selectPen = new Pen(Color.Red);
		private static Pen hoverPen = new Pen(Color.Gray);

		private Bitmap buffer;
		private Bitmap buffer2;

		/// <summary>
		/// Square side in pixels, taken from the board bitmap height; it is also the grid pitch.
		/// </summary>
		private int cellSize;
		/// <summary>
		/// Piece frame side in pixels, taken from the pieces bitmap height; pieces are drawn at
		/// this size, not scaled to cellSize.
		/// </summary>
		private int pcsSize;
		
		private Bitmap brdBitmap;
		private Bitmap pcsBitmap;
		
		ImageAttributes imgAttr;
		
		Rectangle[] brdRect;
		Rectangle[] pcsRect;

		public byte Selected
		{
			get
			{
				// Column 0 gives Arrow in the top row and Eraser in the bottom row. Other columns
				// give the column number, plus 0x10 in the bottom row, so cell (3,1) gives 0x13. A
				// negative column gives 0xff.
				if (selectedCell.X < 0)
					return 0xff;
				else if (selectedCell.X == 0)
				{
					if (selectedCell.Y == 0)
						return Arrow;
					else
						return Eraser;
				}
				else if (selectedCell.Y == 0)
					return (byte)selectedCell.X;
				else
					return (byte)(selectedCell.X + 0x10);
			}
		}
		
		/// <summary>
		/// Starts at the top-left cell, so Selected is Arrow until the user picks another cell.
		/// </summary>
		private Point selectedCell = new Point(0,0);
		private Point hoverCell = new Point(-1,-1);

		public BoardSelector(string brdBitmapStr, string pcsBitmapStr)
		{
			LoadBrd(brdBitmapStr);
			LoadPcs(pcsBitmapStr);
			PrepareBackground();
			RedrawCells();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			if (buffer2 != null) g.DrawImage(buffer2, 0,0);
		}

		/// <summary>
		/// Left empty so the control is not erased before OnPaint, since buffer2 covers the whole
		/// control.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// The 1-pixel border is subtracted before dividing; a point on the right or bottom border
		/// or past it is outside.
		/// </summary>
		private Point XYToPoint(int x, int y)
		{
			if ((x < 0) || (y < 0) || (x >= Width - 1) || (y >= Height - 1))
				return new Point(-1,-1);

			// Integer division truncates toward zero, so the border pixel at 0 falls into column
			// or row 0. With cellSize 40, x 41 maps to (41-1)/40 = column 1.
			return new Point((x - 1) / cellSize, (y - 1) / cellSize);
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Pressing only shows a hover frame; the selection changes on release.
			SetHoverCell(XYToPoint(e.X,e.Y));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Hover follows a drag with the left button held; moving without it clears the hover
			// frame.
			if (e.Button == MouseButtons.Left)
				SetHoverCell(XYToPoint(e.X,e.Y));
			else
				SetHoverCell(new Point(-1,-1));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// A release outside the grid keeps the earlier selection but still clears the hover
			// frame.
			hoverCell = new Point(-1,-1);
			Point newCell = XYToPoint(e.X,e.Y);
			if (newCell.X >= 0) 
				selectedCell = newCell;
			RedrawCells();
		}

		private void SetHoverCell(Point cell)
		{
			// Skips the re-render while the pointer stays in the same cell.
			if (hoverCell == cell) return;
			hoverCell = cell;
			RedrawCells();
		}

		public void LoadBrd(string brdBitmapStr)
		{
			if (!File.Exists(brdBitmapStr))
				throw new ArgumentException("ChessGraphics::LoadBrd : File " + brdBitmapStr + " doesn't exist.");
			if (brdBitmap != null) brdBitmap.Dispose();
			brdBitmap = new Bitmap(brdBitmapStr);
			// The board bitmap height is the square size, and its width must hold a light square
			// at x 0 and a dark square at x cellSize, as FillBrdRects reads them.
			cellSize = brdBitmap.Height;
			// Seven columns by two rows plus a 1-pixel border on each side, so cellSize 40 gives
			// 282 by 82; both buffers follow this size.
			Size = new Size(cellSize * 7 + 2, cellSize * 2 + 2);
			if (buffer != null) buffer.Dispose();
			buffer = new Bitmap(Size.Width, Size.Height);
			if (buffer2 != null) buffer2.Dispose();
			buffer2 = new Bitmap(Size.Width, Size.Height);
			FillBrdRects();
			PrepareBackground();
			Invalidate();
		}
		
		public void LoadPcs(string pcsBitmapStr)
		{
			if (!File.Exists(pcsBitmapStr))
				throw new ArgumentException("ChessGraphics::LoadPcs : File " + pcsBitmapStr + " doesn't exist.");
			if (pcsBitmap != null) pcsBitmap.Dispose();
			pcsBitmap = new Bitmap(pcsBitmapStr);
			pcsSize = pcsBitmap.Height;
			if (imgAttr != null) imgAttr.Dispose();
			imgAttr = new ImageAttributes();
			// A colour key whose low and high colours are equal makes only the top-left pixel's
			// colour transparent.
			imgAttr.SetColorKey(pcsBitmap.GetPixel(0,0), pcsBitmap.GetPixel(0,0));
			FillPcsRects();
			PrepareBackground();
			Invalidate();
		}
		
		// this method fills brdRect array accordingly with cellSize
		private void FillBrdRects()
		{
			brdRect = new Rectangle[2]; // one for light cell, one for dark cell
			brdRect[0] = new Rectangle(0, 0, cellSize, cellSize);
			brdRect[1] = new Rectangle(0, 0, cellSize, cellSize);
			brdRect[1].Offset(cellSize, 0);
		}
		
		// this method fills pcsRect array accordingly with pcsSize
		private void FillPcsRects()
		{
			// Twenty square frames lie side by side in the pieces strip, and frame i starts at x =
			// pcsSize * i.
			pcsRect = new Rectangle[7*2+6];
			for (int i = 0; i < (7*2 + 6); i++)
				pcsRect[i] = new Rectangle(pcsSize * i, 0, pcsSize, pcsSize);
		}

		/// <summary>
		/// Bitmaps and the image attributes are released only on explicit disposal; the static pens
		/// are shared and not disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (brdBitmap != null) brdBitmap.Dispose();
				if (pcsBitmap != null) pcsBitmap.Dispose();
				if (buffer != null) buffer.Dispose();
				if (buffer2 != null) buffer2.Dispose();
				if (imgAttr != null) imgAttr.Dispose();
				
				// With the fields nulled, PrepareBackground returns early and OnPaint draws
				// nothing.
				brdBitmap = null;
				pcsBitmap = null;
				buffer = null;
				buffer2 = null;
				imgAttr = null;
			}

			base.Dispose( disposing );
		}

		private void RenderCells()
		{
			Graphics g = Graphics.FromImage(buffer2);
			// Copying the background first erases the frames left from the previous position,
			// without redrawing the pieces.
			g.DrawImage(buffer,0,0);
			DrawCells(g);
			g.Dispose();
		}
		
		private void DrawCells(Graphics g)
		{
			if (selectedCell.X >= 0) DrawFrame(g, selectedCell, selectPen);
			// Hover is drawn after the selection, so its gray frame covers the red one on the same
			// cell.
			if (hoverCell.X >= 0) DrawFrame(g, hoverCell, hoverPen);
		}

		private void DrawFrame(Graphics g, Point cell, Pen pen)
		{
			int x = cell.X * cellSize;
			int y = cell.Y * cellSize;
			// Two nested rectangles give a 2-pixel frame inside the cell, shifted past the 1-pixel
			// border. With cellSize 40, cell (1,0) gets rectangles at (41,1) 39x39 and (42,2)
			// 37x37.
			g.DrawRectangle(pen, x + 1, y + 1, cellSize - 1, cellSize - 1);
			g.DrawRectangle(pen, x + 2, y + 2, cellSize - 3, cellSize - 3);
		}

		// this method redraw board and refresh control
		private void RedrawCells()
		{
			RenderCells();
			Invalidate();
		}

		private void PrepareBackground()
		{
			if ((buffer == null) || (brdBitmap == null) || (pcsBitmap == null)) return;
			Graphics g = Graphics.FromImage(buffer);
			for (int h = 0; h < 2; h ++)
				for (int v = 0; v < 7; v++)
				{
					int x = v * cellSize + 1;
					int y = h * cellSize + 1;
					
					// Squares alternate: a cell whose row plus column is even uses the first board
					// rectangle.
					int brdInd = (h + v) % 2;
					g.DrawImage(brdBitmap,x,y,brdRect[brdInd],GraphicsUnit.Pixel);
					
					int imageIndex;
					// Column 0 shows piece frame 16 in the top row and frame 15 below it. Columns
					// 1 to 6 show frames 0 to 5 on top and frames 7 to 12 below.
					if (h == 0)
					{
						if (v == 0) 
							imageIndex = 7 * 2 + 2;
						else
							imageIndex = v - 1;
					}
					else
					{
						if (v == 0)
							imageIndex = 7*2 + 1;
						else
							imageIndex = v + 6;
					}
					g.DrawImage(pcsBitmap,
						new Rectangle(x, y, pcsSize, pcsSize),
						pcsRect[imageIndex].Left, pcsRect[imageIndex].Top, pcsSize, pcsSize,
						GraphicsUnit.Pixel, imgAttr);
				}

			// A black outline on the outermost pixels, the border that XYToPoint steps over.
			g.DrawRectangle(blackPen, 0,0,Size.Width - 1, Size.Height - 1);
			g.Dispose();
		}
	}
}
