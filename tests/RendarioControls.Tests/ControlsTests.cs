/*
 * Tests for the Rendario board, notation and position-setup controls, driven without a visible
 * window. Mouse input is simulated by calling each control's protected OnMouseDown and OnMouseUp
 * through reflection, at pixel points worked out from 24-pixel cells inside a one-pixel border.
 * Event handlers only record what they got in instance fields, which the tests then assert on.
 * Timer-driven work such as animation and blinking is waited for by pumping the message loop.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rendario.Chess.CADB;
using Rendario.Chess.Gamer;
using Rendario.Controls;
using Xunit;

namespace Rendario.Controls.Tests
{
	public class ControlsTests
	{
		// The 24-pixel bitmaps beside the tests: the board is 8 * 24 + 2 pixels.
		private static string Brd = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Standard_24_brd.bmp");
		private static string Pcs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Standard_24_pcs.bmp");
		private const int Cell = 24;

		private static byte Sq(string name)
		{
			// The square index is rank * 8 + file, so a1 is 0 and h8 is 63; for example "e4" gives
			// 3 * 8 + 4 = 28.
			return (byte) ((name[1] - '1') * 8 + name[0] - 'a');
		}

		/// <summary>A press and release at (x, y) through the control's protected handlers.</summary>
		private static void Click(Control c, int x, int y)
		{
			// Press and release get the same arguments, so a click never drags between two points.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
			// Protected handlers are non-public instance methods, so GetMethod finds them only
			// with these flags.
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			c.GetType().GetMethod("OnMouseDown", flags).Invoke(c, new object[] {e});
			c.GetType().GetMethod("OnMouseUp", flags).Invoke(c, new object[] {e});
		}

		/// <summary>A click in the middle of a board square, black at the bottom when inverted.</summary>
		private static void ClickSquare(Control board, string name, bool inverted)
		{
			// Worked example: "e2" not inverted gives file 4 and rank 1, so column 4 and row 6;
			// the click lands at (1 + 96 + 12, 1 + 144 + 12) = (109, 157).
			int file = Sq(name) % 8;
			int rank = Sq(name) / 8;
			int column = inverted ? 7 - file : file;
			// Rank 0 is on the bottom row (row 7) unless the board is inverted.
			int row = inverted ? rank : 7 - rank;
			Click(board, 1 + column * Cell + Cell / 2, 1 + row * Cell + Cell / 2);
		}

		private static void PumpUntil(ref bool done)
		{
			// Tries at most 300 rounds of 10 ms, about three seconds. It stops as soon as the
			// field behind the ref turns true. It does not fail on its own, so callers assert
			// afterwards.
			for (int i = 0; i < 300 && !done; i++)
			{
				// The timers fire only while messages are processed here, which is what lets their
				// event handlers set the flag.
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// xUnit makes a new instance for each test, so these fields start cleared in every test.
		/// </summary>
		private Move made;
		private bool animated;
		private bool blinkEnded;
		private int selectedChanges;

		private void board_MoveMade(object sender, MoveMadeEventArgs e) { made = e.UserMove; }
		private void board_MoveAnimated(object sender, MoveMadeEventArgs e) { animated = true; }
		private void board_BlinkEnded(object sender, EventArgs e) { blinkEnded = true; }
		private void elements_SelectedChanged(object sender, EventArgs e) { selectedChanges++; }

		private static bool ParseFails(string str)
		{
			// Only a FormatException counts as a failure here; any other exception escapes and
			// fails the test.
			try
			{
				Marker.ParseString(str);
				return false;
			}
			catch (FormatException)
			{
				return true;
			}
		}

		[Fact]
		public void ParseStringReadsCellsAndArrows()
		{
			// Commas and spaces both separate entries. The first letter gives the colour; one
			// square makes a cell marker, two make an arrow.
			Marker[] markers = Marker.ParseString("Re4, Gd1d8 Bh8");
			Assert.Equal(3, markers.Length);
			CellMarker cell = (CellMarker) markers[0];
			Assert.Equal(Sq("e4"), cell.Cell);
			Assert.Equal(MarkerColor.Red, cell.Clr);
			LineMarker line = (LineMarker) markers[1];
			Assert.Equal(Sq("d1"), line.From);
			Assert.Equal(Sq("d8"), line.To);
			Assert.Equal(MarkerColor.Green, line.Clr);
			Assert.Equal(LineMarkerType.Arrow, line.SubType);
			Assert.Equal(MarkerColor.Blue, markers[2].Clr);
			Assert.Equal(Sq("h8"), ((CellMarker) markers[2]).Cell);
			// A null string gives an empty array rather than an exception.
			Assert.Empty(Marker.ParseString(null));
			// An unknown colour letter is refused, and so is a rank outside 1..8.
			Assert.True(ParseFails("Xe4"));
			Assert.True(ParseFails("Re9"));
		}

		[Fact]
		public void UserMoveRaisesMoveMadeUnlessLocked()
		{
			Board board = new Board(Brd, Pcs);
			board.MoveMade += new MoveMadeEventHandler(board_MoveMade);
			board.Position = new Rules();
			ClickSquare(board, "e2", false);
			ClickSquare(board, "e4", false);
			Assert.Equal(Sq("e2"), made.OldPos);
			Assert.Equal(Sq("e4"), made.NewPos);
			// Code 1 on e4 is the white pawn, and Player 1 means black now moves.
			Assert.Equal(1, board.Position[Sq("e4")]);
			Assert.Equal(1, board.Position.Player);

			// Black at the bottom: the clicks map to black's squares.
			board.InvertBoard = true;
			ClickSquare(board, "e7", true);
			ClickSquare(board, "e5", true);
			Assert.Equal(Sq("e7"), made.OldPos);
			Assert.Equal(Sq("e5"), made.NewPos);

			// An illegal move is dropped: no event, the position stays.
			made = null;
			ClickSquare(board, "d2", true);
			ClickSquare(board, "d5", true);
			Assert.Null(made);
			Assert.Equal(0, board.Position[Sq("d5")]);
			Assert.Equal(0, board.Position.Player);

			// When locked, the board ignores the clicks entirely, so d2 keeps its pawn.
			board.Locked = true;
			ClickSquare(board, "d2", true);
			ClickSquare(board, "d4", true);
			Assert.Null(made);
			Assert.Equal(1, board.Position[Sq("d2")]);

			// A pawn reaching the last rank becomes a queen.
			Rules rules = new Rules();
			rules.SetFEN("8/4P3/8/8/8/8/8/K6k w - - 0 1");
			board.Position = rules;
			board.Locked = false;
			board.InvertBoard = false;
			ClickSquare(board, "e7", false);
			ClickSquare(board, "e8", false);
			// The board promotes on its own; 5 is the code of a white queen.
			Assert.True(made.FPromotion);
			Assert.Equal(5, board.Position[Sq("e8")]);
		}

		[Fact]
		public void AnimateMoveAndBlinkEndByTimerAfterReturning()
		{
			Board board = new Board(Brd, Pcs);
			board.MoveAnimated += new MoveMadeEventHandler(board_MoveAnimated);
			board.BlinkEnded += new EventHandler(board_BlinkEnded);
			board.Position = new Rules();
			board.AnimateMove(board.Position.CreateMove(Sq("g1"), Sq("f3"), 0));
			// AnimateMove returns before the animation ends; MoveAnimated comes later from a
			// timer.
			Assert.False(animated);
			PumpUntil(ref animated);
			Assert.True(animated);
			// The knight (code 2) has moved from g1 to f3 by the time the event fires.
			Assert.Equal(2, board.Position[Sq("f3")]);
			Assert.Equal(0, board.Position[Sq("g1")]);

			board.BlinkCell(Sq("e7"));
			Assert.False(blinkEnded);
			PumpUntil(ref blinkEnded);
			Assert.True(blinkEnded);
		}

		[Fact]
		public void NotationSelectsByCounterAndByClick()
		{
			// The name is unique so parallel runs don't collide. The base adds ".txt", and the
			// file can be deleted once the game has been read.
			string name = Path.Combine(Path.GetTempPath(), "notation" + Guid.NewGuid().ToString("N"));
			// The line "0 a comment" is a text comment and "1 Re4" is a markers comment, both
			// attached to move 2.
			File.WriteAllText(name + ".txt", "game\nmove e2e4\nmove e7e5\n0 a comment\n1 Re4\nmove g1f3\n");
			Base cbase = Rendario.Chess.CADB.BaseCollection.BaseOpen(0, name);
			Rendario.Chess.CADB.Record record = new Rendario.Chess.CADB.Record(cbase.GetRecordPattern());
			Nota nota = new Nota();
			record.SetGameReader(nota);
			cbase.Read(1, record);
			File.Delete(name + ".txt");

			Notation notation = new Notation();
			notation.Size = new System.Drawing.Size(236, 94);
			notation.Elements.SelectedChanged += new EventHandler(elements_SelectedChanged);
			notation.Gamer = nota;
			// Setting Gamer alone lists only the start element; SetGamer with a counter adds the
			// moves up to it.
			Assert.Single(notation.Elements);
			notation.SetGamer(nota, 3);
			// Start, two moves, the text comment (not the markers one), the third move.
			Assert.Equal(5, notation.Elements.Count);
			Assert.False(notation.Elements[3] is MoveElement);
			Assert.Equal(3, ((MoveElement) notation.Elements[4]).Counter);
			// Building the list does not move the game's own position.
			Assert.Equal(0, nota.Counter);

			notation.SelectedCounter = 2;
			Assert.Equal(1, selectedChanges);
			Assert.Equal(2, ((MoveElement) notation.Elements.SelectedElement).Counter);
			Assert.True(notation.Elements[2].Selected);

			// The point (5, 6) lies on the start element, so the click selects counter 0 and
			// raises a second change.
			Click(notation, 5, 6);
			Assert.Equal(2, selectedChanges);
			Assert.Equal(0, notation.SelectedCounter);
		}

		[Fact]
		public void PositionSetupEpdAndPaletteClicksGoThroughSimpleBoard()
		{
			PositionSetup setup = new PositionSetup(Brd, Pcs);
			setup.EPD = "8/8/8/4k3/8/8/4P3/4K3 b Kq e3";
			Assert.Equal("8/8/8/4k3/8/8/4P3/4K3 b Kq e3", setup.EPD);
			// A rank of 9 makes the EPD invalid; instead of throwing, the setup falls back to the
			// initial position.
			setup.EPD = "8/8/9/8/8/8/8/8 b - -";
			Assert.Equal("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq -", setup.EPD);
			setup.Clear();
			Assert.Equal("8/8/8/8/8/8/8/8 w - -", setup.EPD);

			SimpleBoard board = new SimpleBoard(Brd, Pcs);
			BoardSelector selector = new BoardSelector(Brd, Pcs);
			board.Selector = selector;
			board.Clear();
			// Palette row 1, column 2: the black knight.
			Click(selector, 1 + 2 * Cell + 5, 1 + Cell + 5);
			ClickSquare(board, "e4", false);
			Assert.Equal("8/8/8/8/4n3/8/8/8", board.BoardEPD);
			// Row 0, column 0: the arrow places nothing; row 1, column 0: the eraser.
			Click(selector, 5, 5);
			ClickSquare(board, "d4", false);
			Assert.Equal("8/8/8/8/4n3/8/8/8", board.BoardEPD);
			Click(selector, 5, 1 + Cell + 5);
			ClickSquare(board, "e4", false);
			Assert.Equal("8/8/8/8/8/8/8/8", board.BoardEPD);
			// A release below the palette or on its right border keeps the selection.
			Click(selector, 1 + 3 * Cell + 5, 2 * Cell + 10);
			Assert.Equal(BoardSelector.Eraser, selector.Selected);
			Click(selector, selector.Width - 1, 5);
			Assert.Equal(BoardSelector.Eraser, selector.Selected);
		}
	}
}
