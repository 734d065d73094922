using System;
using System.Collections;
using Rendario.Chess.CADB;
using Rendario.Chess.Gamer;
using Rendario.TrainingApps.Player;
using Rendario.TrainingApps.Player.Tags;
using Xunit;

namespace Rendario.Chess.Tests
{
	public class ChessTests
	{
		private static byte Sq(string name)
		{
			return (byte) ((name[1] - '1') * 8 + name[0] - 'a');
		}

		/// <summary>Game index of tests' games.txt, read the way BaseWrapper reads it.</summary>
		private static Nota Read(int index)
		{
			Base cbase = BaseCollection.BaseOpen(0, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "games"));
			Rendario.Chess.CADB.Record record = new Rendario.Chess.CADB.Record(cbase.GetRecordPattern());
			Nota nota = new Nota();
			record.SetGameReader(nota);
			cbase.Read(index, record);
			return nota;
		}

		[Fact]
		public void BaseGamesReadBackWithFenCommentsAndSpecialMoves()
		{
			Nota nota = Read(1);
			Assert.Equal(4, nota.MaxCounter);
			Assert.Equal(0, nota.Counter);
			Assert.Equal(1, nota.LnCur);
			Assert.Equal(0x11, nota[Sq("e4")]);
			Assert.Equal(0, nota.StartPlayer);
			Assert.Equal(1, nota.AntGetCommentCount(0));
			Assert.Equal("Pawn \u00a7 to move", nota.AntGetComment(0, 0));
			Assert.Equal(17, nota.AntGetType(1, 0));
			Assert.Equal("<movekind/>", nota.AntGetComment(1, 0));
			Assert.Equal(16, nota.AntGetType(1, 1));
			Assert.Equal("<question kind=\"edit\" text=\"Why?\"/>", nota.AntGetComment(1, 1));
			Assert.Equal(1, nota.AntGetType(2, 0));
			Assert.Equal("Rd3 Gd4d3", nota.GetMarkersComment(2));
			Assert.Equal(0, nota.AntGetType(2, 1));
			Assert.Null(nota.GetMarkersComment(1));
			Assert.Equal(0, nota.AntGetCommentCount(4));

			// A copy keeps its own comments and state.
			Nota copy = new Nota(nota);
			Hashtable table = new Hashtable();
			table.Add('\u00a7', "P");
			nota.TranslateComments(table);
			nota.GoToPosition(4, true);
			Assert.Equal("Pawn P to move", nota.AntGetComment(0, 0));
			Assert.Equal("Pawn \u00a7 to move", copy.AntGetComment(0, 0));
			Assert.Equal("Rd3 Gd4d3", nota.GetMarkersComment(2));
			Assert.Equal(0, copy.Counter);
			Assert.Equal(0x11, copy[Sq("e4")]);

			// En passant takes the d4 pawn; both sides castle, each rook beside its king.
			Assert.Equal(0, nota[Sq("d4")]);
			Assert.Equal(0x11, nota[Sq("d3")]);
			Assert.Equal(6, nota[Sq("g1")]);
			Assert.Equal(4, nota[Sq("f1")]);
			Assert.Equal(0, nota[Sq("h1")]);
			Assert.Equal(0x16, nota[Sq("c8")]);
			Assert.Equal(0x14, nota[Sq("d8")]);
			Assert.Equal(0, nota[Sq("a8")]);
			Assert.Equal(0, nota.Player);

			// Promotion, with the piece coded in the mover's colour; FEN without the last fields.
			nota = Read(2);
			Assert.Equal(0, nota.Player);
			nota.GoToPosition(2, true);
			Assert.Equal(5, nota[Sq("e8")]);
			Assert.Equal(0x12, nota[Sq("e1")]);
			Assert.Equal(0, nota[Sq("e7")] + nota[Sq("e2")]);
			Assert.Equal(1, Read(4).StartPlayer);
		}

		[Fact]
		public void SetFenRefusesMalformedPlacement()
		{
			Rules rules = new Rules();
			string[] bad = { "8/8/8/8/8/8/8 w", "9/8/8/8/8/8/8/8", "rnbqkbnr/ppppxppp/8/8/8/8/8/8", "rnbqkbnrr/8/8/8/8/8/8/8" };
			foreach (string fen in bad)
			{
				bool thrown = false;
				try
				{
					rules.SetFEN(fen);
				}
				catch (FormatException)
				{
					thrown = true;
				}
				Assert.True(thrown, fen);
			}
			rules.SetFEN("4k3/8/8/8/8/8/8/4K3 b");
			Assert.Equal(1, rules.Player);
			Assert.Equal(0, rules[Sq("e2")]);
		}

		private static bool Legal(Rules rules, string move)
		{
			return rules.IsLegal(rules.CreateMove(Sq(move.Substring(0, 2)), Sq(move.Substring(2)), 0));
		}

		[Fact]
		public void IsLegalKnowsTheRulesOfChess()
		{
			// A position, a legal move in it, an illegal one.
			string[] cases = {
				// the queen's diagonal, not a knight's jump; a rook's line, not a diagonal
				"4k3/8/8/8/4Q3/8/8/4K3 w", "e4c6", "e4c5",
				"4k3/8/8/8/8/8/8/R3K3 w", "a1a8", "a1b2",
				// only the knight jumps; no capture of one's own piece
				"4k3/8/8/8/8/8/PP1P4/RN2K3 w", "b1a3", "a1a3",
				"4k3/8/8/8/8/8/PP1P4/RN2K3 w", "b1c3", "b1d2",
				// pawns: two steps only from home and over an empty square, diagonally only to take
				"4k3/8/8/8/8/4P3/8/4K3 w", "e3e4", "e3e5",
				"4k3/8/8/8/8/3pn3/4P3/4K3 w", "e2d3", "e2e4",
				"4k3/8/8/8/8/8/4P3/4K3 w", "e2e4", "e2d3",
				// only the side to move
				"4k3/4p3/8/8/8/8/8/4K3 b", "e7e5", "e1e2",
				// a pinned rook; the king stepping into check
				"4r1k1/8/8/8/8/8/4R3/4K3 w", "e2e8", "e2d2",
				"4k3/8/8/8/8/8/3r4/4K3 w", "e1d2", "e1f2",
				// castling: its right, empty squares, not out of, through or into check
				"r3k2r/8/8/8/8/8/8/R3K2R w Kkq", "e1g1", "e1c1",
				"4k3/8/8/8/8/8/8/RN2K2R w KQ", "e1g1", "e1c1",
				"4k3/8/8/8/8/8/5r2/R3K2R w KQ", "e1c1", "e1g1",
				"4k3/8/8/8/8/8/6r1/R3K2R w KQ", "e1c1", "e1g1",
				"4r1k1/8/8/8/8/8/8/R3K2R w KQ", "e1d1", "e1g1",
				// no en passant without the square of a double step
				"4k3/8/8/3pP3/8/8/8/4K3 w", "e5e6", "e5d6" };
			Rules rules = new Rules();
			for (int i = 0; i < cases.Length; i += 3)
			{
				rules.SetFEN(cases[i]);
				Assert.True(Legal(rules, cases[i + 1]), cases[i] + " " + cases[i + 1]);
				Assert.False(Legal(rules, cases[i + 2]), cases[i] + " " + cases[i + 2]);
			}
			// En passant onto the square the double step passed, only right after it.
			rules.SetFEN("4k3/3p4/8/4P3/8/8/8/4K3 b");
			rules.MakeMove(rules.CreateMove(Sq("d7"), Sq("d5"), 0));
			Assert.True(Legal(rules, "e5d6"));
			rules.MakeMove(rules.CreateMove(Sq("e1"), Sq("e2"), 0));
			rules.MakeMove(rules.CreateMove(Sq("e8"), Sq("e7"), 0));
			Assert.False(Legal(rules, "e5d6"));
		}

		[Fact]
		public void AsStringWritesLongAlgebraic()
		{
			Nota nota = Read(1);
			Assert.Equal("d2-d4", nota.GetMove(1).AsString);
			Assert.Equal("e4xd3", nota.GetMove(2).AsString);
			Assert.Equal("0-0", nota.GetMove(3).AsString);
			Assert.Equal("0-0-0", nota.GetMove(4).AsString);
			Assert.Equal("e7-e8Q", Read(2).GetMove(1).AsString);
			nota = Read(3);
			Assert.Equal("Qd1-h5", nota.GetMove(1).AsString);
			Assert.Equal("Qh5xf7", nota.GetMove(3).AsString);
			Assert.Equal("2...Ng8-f6", nota.AnnotatedMoveString(2, 3, true));
			Assert.Equal("Ng8-f6", nota.AnnotatedMoveString(2, 3, false));
			Assert.Equal("3.Qh5xf7", nota.AnnotatedMoveString(3, 4, false));
			Assert.Equal(Move.NullMoveSymbol, new Move(0, 0).AsString);
			Move.FigureSymbols = "p C F T D R";
			try
			{
				Assert.Equal("Cg8-f6", nota.GetMove(2).AsString);
			}
			finally
			{
				Move.FigureSymbols = "P N B R Q K";
			}
		}

		[Fact]
		public void CounterModelShowsNodesAndEndsAfterLastMove()
		{
			Nota nota = Read(1);
			nota.GoToPosition(2, true);
			Assert.Equal(2, nota.Counter);
			Assert.Equal(3, nota.LnCur);
			Assert.Equal(0x11, nota[Sq("d3")]);
			Assert.Same(nota.GetMove(3), nota.LnMove());
			nota.GoToPosition(2, false);
			Assert.Equal(2, nota.Counter);
			Assert.Equal(2, nota.LnCur);
			Assert.Equal(0x11, nota[Sq("e4")]);
			Assert.Same(nota.GetMove(2), nota.LnMove());
			nota.GoToPosition(1, false);
			Assert.Equal(1, nota[Sq("d2")]);
			nota.LnGotoNext(true);
			Assert.Equal(2, nota.Counter);
			Assert.Equal(0x11, nota[Sq("d3")]);
			nota.LnGotoPrev(true);
			Assert.Equal(1, nota.Counter);
			Assert.Equal(1, nota[Sq("d4")]);
			nota.LnGotoPrev(true);
			nota.LnGotoPrev(true);
			Assert.Equal(0, nota.Counter);
			// Reading moves and their text leaves the state alone.
			nota.AnnotatedMoveString(3, 0, true);
			nota.GetMove(4);
			Assert.Equal(0, nota.Counter);
			Assert.Equal(1, nota[Sq("d2")]);

			// The player's walk: from before M1, each step plays LnMove.
			nota.LnGotoAB(1, false);
			int steps = 0;
			while (nota.LnCur != nota.LnTotal + 1)
			{
				Assert.NotNull(nota.LnMove());
				nota.LnGotoAB(nota.LnCur + 1, false);
				steps++;
			}
			Assert.Equal(4, steps);
			Assert.Null(nota.LnMove());
			Assert.Equal(0x16, nota[Sq("c8")]);
		}

		private ArrayList log;
		private bool pending;
		private EventArgs asked;

		private void OnUICommand(object sender, UIEventArgs e)
		{
			string entry = e.Command.ToString();
			if (e.Data is Move)
				entry += " " + ((Move) e.Data).AsString;
			if (e.Data is string)
				entry += " " + e.Data;
			if (e.Data is Prompt)
				foreach (PromptItem item in ((Prompt) e.Data).items)
					entry += " " + item.kind + ":" + item.data;
			log.Add(entry);
			// The screen continues after these, from a timer or an animation's end.
			if (e.Command != UICommands.BoardRedraw && e.Command != UICommands.HidePrompts)
				pending = true;
		}

		private void OnAskUser(object sender, EventArgs e)
		{
			asked = e;
			log.Add("Ask");
		}

		private string Run(XMLPlayer player, UserInfo info)
		{
			log = new ArrayList();
			asked = null;
			if (info == null)
				player.StartTask();
			else
				player.ProvideInfo(info);
			while (pending)
			{
				pending = false;
				player.Continue();
			}
			return String.Join(", ", (string[]) log.ToArray(typeof(string)));
		}

		private static MoveInfo Answer(string move)
		{
			return new MoveInfo(new Move(Sq(move.Substring(0, 2)), Sq(move.Substring(2))));
		}

		[Fact]
		public void PlayerRunsExercisesFromTheBase()
		{
			XMLPlayer player = new XMLPlayer();
			player.UICommand += new UIEventHandler(OnUICommand);
			player.AskUser += new EventHandler(OnAskUser);
			player.Gamer = Read(3);
			Assert.Equal("BoardRedraw, Ask", Run(player, null));
			Assert.Equal(100, player.TotalScore);
			Assert.Equal("HidePrompts, Right, AnimateMove Ng8-f6, Ask", Run(player, Answer("d1h5")));
			Assert.Equal(3, player.Gamer.Counter);
			// The empty first prompt lets the first try go unprompted; each error shows the next.
			Assert.Equal("HidePrompts, Wrong, BoardRedraw, ShowPrompt Blink:" + Sq("h5") + ", Ask", Run(player, Answer("h5e5")));
			Assert.Equal("HidePrompts, Wrong, BoardRedraw, ShowPrompt Markers:Gh5f7, Ask", Run(player, Answer("h5h7")));
			Assert.Equal("HidePrompts, Wrong, BoardRedraw, HidePrompts, AnimateMove Qh5xf7, Ask", Run(player, Answer("c4d5")));
			QuestionEventArgs question = (QuestionEventArgs) asked;
			Assert.Equal(QuestionKinds.Select, question.Kind);
			Assert.Equal("What is it \u2013 check or mate?", question.Text);
			Assert.Equal("Check|Mate", String.Join("|", question.Answers));
			Assert.Equal("HidePrompts, Right, Ask", Run(player, new QuestionInfo(1)));
			question = (QuestionEventArgs) asked;
			Assert.Equal(QuestionKinds.Edit, question.Kind);
			Assert.Equal("Which piece mates?", question.Text);
			Assert.Equal(0, player.Score);
			Assert.Equal("HidePrompts, Wrong, HidePrompts, ShowRightAnswer Queen", Run(player, new QuestionInfo("King")));
			Assert.True(player.Finished);
			Assert.Equal(4, player.Penalty);
			// Four asking tags, four errors: 100 * (1 - 1/5)^4.
			Assert.Equal(40, player.Score);

			// The opponent's move opens the other exercise; a right move ends it with full score.
			player.Gamer = Read(4);
			Assert.Equal("BoardRedraw, AnimateMove Ng8-f6, Ask", Run(player, null));
			Assert.True(asked is MoveEventArgs);
			Assert.Equal("HidePrompts, Right", Run(player, Answer("h5f7")));
			Assert.True(player.Finished);
			Assert.Equal(0, player.Penalty);
			Assert.Equal(50, player.Score);
		}
	}
}
