using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace Rendario.Controls
{
	/// <summary>
	/// A board of 8x8 cells and a 1-pixel border showing pieces; a click puts the piece selected in
	/// the Selector palette on a square, or empties it with the eraser.
	/// </summary>
	public class SimpleBoard : System.Windows.Forms.Control
	{
		// Piece letters in piece-code order: code k is FIGURES[k - 1], 0x10 added for black.
		private const string FIGURES = "PNBRQK";
		private const string INITIAL = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR";
		private static Pen blackPen = new Pen(Color.Black);

		// The pieces drawn, by square (a1 = 0, h8 = 63).
		protected byte[] squares = new byte[64];
		// Black at the bottom when true.
		protected bool inverted = false;
		protected int cellSize;

		private int pcsSize;
		private Bitmap buffer;
		private Bitmap brdBitmap;
		private Bitmap pcsBitmap;
		private ImageAttributes imgAttr;
		private BoardSelector selector;

		public BoardSelector Selector
		{
			get { return selector; }
			set { selector = value; }
		}

		/// <summary>
		/// The piece-placement field of EPD, rank 8 first. The setter reads the first field of a
		/// whole EPD and throws FormatException when it is malformed, leaving the board as it was.
		/// </summary>
		public string BoardEPD
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				for (int rank = 7; rank >= 0; rank--)
				{
					int empty = 0;
					for (int file = 0; file < 8; file++)
					{
						byte piece = squares[rank * 8 + file];
						if (piece == 0)
						{
							empty++;
							continue;
						}
						if (empty > 0) sb.Append(empty);
						empty = 0;
						char letter = FIGURES[(piece & 0x0f) - 1];
						sb.Append((piece & 0x10) != 0 ? Char.ToLower(letter) : letter);
					}
					if (empty > 0) sb.Append(empty);
					if (rank > 0) sb.Append('/');
				}
				return sb.ToString();
			}
			set
			{
				string field = value.Split(' ')[0];
				byte[] placed = new byte[64];
				int rank = 7;
				int file = 0;
				foreach (char c in field)
				{
					if (c == '/')
					{
						if (file != 8 || rank == 0)
							throw new FormatException("Bad EPD placement: " + field);
						rank--;
						file = 0;
					}
					else if (c >= '1' && c <= '8')
						file += c - '0';
					else
					{
						int k = FIGURES.IndexOf(Char.ToUpper(c));
						if (k < 0 || file > 7)
							throw new FormatException("Bad EPD placement: " + field);
						placed[rank * 8 + file] = (byte) (k + 1 + (Char.IsLower(c) ? 0x10 : 0));
						file++;
					}
					if (file > 8)
						throw new FormatException("Bad EPD placement: " + field);
				}
				if (rank != 0 || file != 8)
					throw new FormatException("Bad EPD placement: " + field);
				squares = placed;
				Redraw();
			}
		}

		public SimpleBoard(string brdBitmapStr, string pcsBitmapStr)
		{
			LoadBrd(brdBitmapStr);
			LoadPcs(pcsBitmapStr);
		}

		public void Clear()
		{
			squares = new byte[64];
			Redraw();
		}

		public void SetInitial()
		{
			BoardEPD = INITIAL;
		}

		/// <summary>
		/// Cell bitmap: the light then the dark cell side by side, its height the cell size. The
		/// board is 8 cells and a 1-pixel border each side.
		/// </summary>
		public void LoadBrd(string brdBitmapStr)
		{
			if (!File.Exists(brdBitmapStr))
				throw new ArgumentException("SimpleBoard::LoadBrd : File " + brdBitmapStr + " doesn't exist.");
			if (brdBitmap != null) brdBitmap.Dispose();
			brdBitmap = new Bitmap(brdBitmapStr);
			cellSize = brdBitmap.Height;
			Size = new Size(cellSize * 8 + 2, cellSize * 8 + 2);
			if (buffer != null) buffer.Dispose();
			buffer = new Bitmap(Size.Width, Size.Height);
			Redraw();
		}

		/// <summary>
		/// Piece strip: square images side by side, white piece k at image k-1, black piece k at
		/// image k+6; pixel (0,0) is the transparent colour.
		/// </summary>
		public void LoadPcs(string pcsBitmapStr)
		{
			if (!File.Exists(pcsBitmapStr))
				throw new ArgumentException("SimpleBoard::LoadPcs : File " + pcsBitmapStr + " doesn't exist.");
			if (pcsBitmap != null) pcsBitmap.Dispose();
			pcsBitmap = new Bitmap(pcsBitmapStr);
			pcsSize = pcsBitmap.Height;
			imgAttr = new ImageAttributes();
			imgAttr.SetColorKey(pcsBitmap.GetPixel(0,0), pcsBitmap.GetPixel(0,0));
			Redraw();
		}

		/// <summary>
		/// The screen rectangle of a square, after inversion.
		/// </summary>
		protected Rectangle CellRect(int square)
		{
			int column = square % 8;
			int row = square / 8;
			if (inverted)
				column = 7 - column;
			else
				row = 7 - row;
			return new Rectangle(column * cellSize + 1, row * cellSize + 1, cellSize, cellSize);
		}

		/// <summary>
		/// The square under a point, -1 outside the cells.
		/// </summary>
		protected int SquareAt(int x, int y)
		{
			if (x < 1 || y < 1 || x >= cellSize * 8 + 1 || y >= cellSize * 8 + 1)
				return -1;
			int column = (x - 1) / cellSize;
			int row = (y - 1) / cellSize;
			if (inverted)
				return row * 8 + 7 - column;
			else
				return (7 - row) * 8 + column;
		}

		protected void DrawPiece(Graphics g, byte piece, int x, int y)
		{
			if (piece == 0) return;
			int imageIndex = (piece & 0x10) != 0 ? (piece & 0x0f) + 6 : piece - 1;
			g.DrawImage(pcsBitmap,
				new Rectangle(x, y, pcsSize, pcsSize),
				imageIndex * pcsSize, 0, pcsSize, pcsSize,
				GraphicsUnit.Pixel, imgAttr);
		}

		/// <summary>
		/// Cells, pieces and the border; Board draws its marks over them.
		/// </summary>
		protected virtual void DrawBoard(Graphics g)
		{
			for (int square = 0; square < 64; square++)
			{
				Rectangle cell = CellRect(square);
				// a1 is dark: light cells have file + rank odd.
				int brdInd = (square % 8 + square / 8) % 2 == 0 ? 1 : 0;
				g.DrawImage(brdBitmap, cell.X, cell.Y, new Rectangle(brdInd * cellSize, 0, cellSize, cellSize), GraphicsUnit.Pixel);
				DrawPiece(g, squares[square], cell.X, cell.Y);
			}
			g.DrawRectangle(blackPen, 0, 0, Size.Width - 1, Size.Height - 1);
		}

		/// <summary>
		/// Draws the board into the buffer and repaints; skipped until both bitmaps are loaded.
		/// </summary>
		protected void Redraw()
		{
			if ((buffer == null) || (brdBitmap == null) || (pcsBitmap == null)) return;
			Graphics g = Graphics.FromImage(buffer);
			DrawBoard(g);
			g.Dispose();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (buffer != null) e.Graphics.DrawImage(buffer, 0, 0);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			int square = SquareAt(e.X, e.Y);
			if (selector == null || square < 0) return;
			byte selected = selector.Selected;
			if (selected == BoardSelector.Eraser)
				squares[square] = 0;
			else if (selected != BoardSelector.Arrow && selected != 0xff)
				squares[square] = selected;
			else
				return;
			Redraw();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (brdBitmap != null) brdBitmap.Dispose();
				if (pcsBitmap != null) pcsBitmap.Dispose();
				if (buffer != null) buffer.Dispose();
				brdBitmap = null;
				pcsBitmap = null;
				buffer = null;
			}
			base.Dispose(disposing);
		}
	}
}
