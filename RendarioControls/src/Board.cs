using System;
using System.Drawing;
using System.Windows.Forms;
using Rendario.Chess.Gamer;

namespace Rendario.Controls
{
	/// <summary>
	/// The playing board: shows a position with markers, lets the user make a legal move of the
	/// side to move, animates moves and blinks cells.
	/// </summary>
	public class Board : SimpleBoard
	{
		private const int AnimationSteps = 8;
		// A blinking cell shows and hides this many times.
		private const int BlinkTimes = 3;

		private Rules position;
		private Move lastMove = null;
		private bool showHighlighted = false;
		private Marker[] markers = null;
		private bool locked = false;
		private int selectedSquare = -1;

		private Timer animationTimer;
		private Move animatedMove = null;
		private int animationStep;

		private Timer blinkTimer;
		private bool blinkOn = false;
		private int blinkCell = -1;
		private int blinkCount;

		public event MoveMadeEventHandler MoveMade;
		public event MoveMadeEventHandler MoveAnimated;
		public event EventHandler BlinkEnded;

		/// <summary>
		/// The setter copies the position; the getter gives the board's own. A position other than
		/// the one shown drops the last-move highlight and a running animation.
		/// </summary>
		public Rules Position
		{
			get { return position; }
			set
			{
				bool same = value.Player == position.Player;
				for (int i = 0; i < 64 && same; i++)
					same = value[i] == position[i];
				position = new Rules(value);
				selectedSquare = -1;
				if (!same)
				{
					lastMove = null;
					animationTimer.Enabled = false;
					animatedMove = null;
				}
				ShowPosition();
			}
		}

		public bool InvertBoard
		{
			get { return inverted; }
			set
			{
				inverted = value;
				Redraw();
			}
		}

		/// <summary>
		/// Frames the from and to squares of the last move made on the board.
		/// </summary>
		public bool ShowHighlighted
		{
			get { return showHighlighted; }
			set
			{
				showHighlighted = value;
				Redraw();
			}
		}

		/// <summary>
		/// Cell markers and lines drawn in their colours; cells of colour Blink blink.
		/// </summary>
		public Marker[] Markers
		{
			get { return markers; }
			set
			{
				markers = value;
				UpdateBlinkTimer();
				Redraw();
			}
		}

		/// <summary>
		/// No user input while true.
		/// </summary>
		public bool Locked
		{
			get { return locked; }
			set
			{
				locked = value;
				selectedSquare = -1;
				Redraw();
			}
		}

		public Board(string brdBitmapStr, string pcsBitmapStr) : base(brdBitmapStr, pcsBitmapStr)
		{
			animationTimer = new Timer();
			animationTimer.Interval = 40;
			animationTimer.Tick += new EventHandler(animationTimer_Tick);
			blinkTimer = new Timer();
			blinkTimer.Interval = 250;
			blinkTimer.Tick += new EventHandler(blinkTimer_Tick);
			position = new Rules();
			ShowPosition();
		}

		/// <summary>
		/// The piece travels from its square to the target over a few timer ticks; then the move is
		/// made and MoveAnimated raised, always after this call has returned.
		/// </summary>
		public void AnimateMove(Move move)
		{
			selectedSquare = -1;
			animatedMove = move;
			animationStep = 0;
			squares[move.OldPos] = 0;
			animationTimer.Enabled = true;
			Redraw();
		}

		/// <summary>
		/// The cell blinks a few times by timer, then BlinkEnded is raised.
		/// </summary>
		public void BlinkCell(byte cell)
		{
			blinkCell = cell;
			blinkCount = 2 * BlinkTimes;
			blinkOn = true;
			UpdateBlinkTimer();
			Redraw();
		}

		private void ShowPosition()
		{
			for (int i = 0; i < 64; i++)
				squares[i] = position[i];
			// The piece under way stays off its square until the animation ends.
			if (animatedMove != null)
				squares[animatedMove.OldPos] = 0;
			Redraw();
		}

		private void MakeMove(Move move)
		{
			position.MakeMove(move);
			lastMove = move;
			ShowPosition();
		}

		private bool IsOwnPiece(int square)
		{
			byte piece = position[square];
			return piece != 0 && ((piece & 0x10) != 0 ? 1 : 0) == position.Player;
		}

		/// <summary>
		/// A press on a piece of the side to move picks it; a press on another square, or a
		/// release there after dragging, moves the picked piece.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (locked || animatedMove != null) return;
			int square = SquareAt(e.X, e.Y);
			if (square < 0) return;
			if (IsOwnPiece(square))
			{
				selectedSquare = square;
				Redraw();
			}
			else if (selectedSquare >= 0)
				UserMove(square);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (locked || selectedSquare < 0) return;
			int square = SquareAt(e.X, e.Y);
			if (square >= 0 && square != selectedSquare && !IsOwnPiece(square))
				UserMove(square);
		}

		private void UserMove(int to)
		{
			byte from = (byte) selectedSquare;
			selectedSquare = -1;
			byte piece = position[from];
			// A pawn reaching the last rank becomes a queen.
			byte promotion = 0;
			if ((piece == 0x01 && to >= 56) || (piece == 0x11 && to < 8))
				promotion = (byte) ((piece & 0x10) | 0x05);
			Move move = position.CreateMove(from, (byte) to, promotion);
			// An illegal move is dropped unreported, only the selection clears.
			if (!position.IsLegal(move))
			{
				Redraw();
				return;
			}
			MakeMove(move);
			if (MoveMade != null)
				MoveMade(this, new MoveMadeEventArgs(move));
		}

		private void animationTimer_Tick(object sender, EventArgs e)
		{
			animationStep++;
			if (animationStep < AnimationSteps)
			{
				Redraw();
				return;
			}
			animationTimer.Enabled = false;
			Move move = animatedMove;
			animatedMove = null;
			MakeMove(move);
			if (MoveAnimated != null)
				MoveAnimated(this, new MoveMadeEventArgs(move));
		}

		private void blinkTimer_Tick(object sender, EventArgs e)
		{
			blinkOn = !blinkOn;
			bool ended = false;
			if (blinkCell >= 0)
			{
				blinkCount--;
				if (blinkCount == 0)
				{
					blinkCell = -1;
					ended = true;
				}
			}
			UpdateBlinkTimer();
			Redraw();
			if (ended && BlinkEnded != null)
				BlinkEnded(this, EventArgs.Empty);
		}

		private void UpdateBlinkTimer()
		{
			bool blinking = blinkCell >= 0;
			if (markers != null)
				foreach (Marker marker in markers)
					if (marker is CellMarker && marker.Clr == MarkerColor.Blink)
						blinking = true;
			blinkTimer.Enabled = blinking;
		}

		protected override void DrawBoard(Graphics g)
		{
			base.DrawBoard(g);
			if (showHighlighted && lastMove != null)
			{
				DrawFrame(g, lastMove.OldPos, Color.Orange);
				DrawFrame(g, lastMove.NewPos, Color.Orange);
			}
			if (markers != null)
				foreach (Marker marker in markers)
				{
					if (marker is CellMarker)
					{
						if (marker.Clr != MarkerColor.Blink || blinkOn)
							DrawFrame(g, ((CellMarker) marker).Cell, MarkerToColor(marker.Clr));
					}
					else
						DrawLine(g, (LineMarker) marker);
				}
			if (blinkCell >= 0 && blinkOn)
				DrawFrame(g, blinkCell, Color.Red);
			if (selectedSquare >= 0)
				DrawFrame(g, selectedSquare, Color.Red);
			if (animatedMove != null)
			{
				Rectangle from = CellRect(animatedMove.OldPos);
				Rectangle to = CellRect(animatedMove.NewPos);
				DrawPiece(g, position[animatedMove.OldPos],
					from.X + (to.X - from.X) * animationStep / AnimationSteps,
					from.Y + (to.Y - from.Y) * animationStep / AnimationSteps);
			}
		}

		private static Color MarkerToColor(MarkerColor clr)
		{
			switch (clr)
			{
				case MarkerColor.Green:
					return Color.LimeGreen;
				case MarkerColor.Yellow:
					return Color.Yellow;
				case MarkerColor.Blue:
					return Color.Blue;
				default:
					return Color.Red;
			}
		}

		private void DrawFrame(Graphics g, int square, Color color)
		{
			Rectangle cell = CellRect(square);
			Pen pen = new Pen(color);
			for (int i = 0; i < Math.Max(2, cellSize / 12); i++)
				g.DrawRectangle(pen, cell.X + i, cell.Y + i, cell.Width - 1 - 2 * i, cell.Height - 1 - 2 * i);
			pen.Dispose();
		}

		/// <summary>
		/// A line between the centres of two cells; an Arrow ends in a head at its To cell.
		/// </summary>
		private void DrawLine(Graphics g, LineMarker marker)
		{
			Rectangle from = CellRect(marker.From);
			Rectangle to = CellRect(marker.To);
			float x1 = from.X + cellSize / 2f;
			float y1 = from.Y + cellSize / 2f;
			float x2 = to.X + cellSize / 2f;
			float y2 = to.Y + cellSize / 2f;
			float length = (float) Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
			if (length == 0) return;
			Color color = MarkerToColor(marker.Clr);
			Pen pen = new Pen(color, Math.Max(2, cellSize / 8));
			if (marker.SubType == LineMarkerType.Arrow)
			{
				// unit vector along the line, and the head's length and half width
				float dx = (x2 - x1) / length;
				float dy = (y2 - y1) / length;
				float head = cellSize / 2f;
				float half = cellSize / 4f;
				float bx = x2 - dx * head;
				float by = y2 - dy * head;
				g.DrawLine(pen, x1, y1, bx, by);
				SolidBrush brush = new SolidBrush(color);
				g.FillPolygon(brush, new PointF[] {
					new PointF(x2, y2),
					new PointF(bx - dy * half, by + dx * half),
					new PointF(bx + dy * half, by - dx * half) });
				brush.Dispose();
			}
			else
				g.DrawLine(pen, x1, y1, x2, y2);
			pen.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				animationTimer.Dispose();
				blinkTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
