using System;
using System.Drawing;
using System.Windows.Forms;
using NineRays.Instrumentation;
using Rendario.Controls;
using Rendario.TrainingApps.Common;
using Rendario.Utility;
using Xunit;

namespace Rendario.TrainingApps.Trainer.Tests
{
	/// <summary>
	/// The player's jobs: practice, examples, a test, the notation screen, the board-size button
	/// and the landscape layout, each driven through the screens' own controls.
	/// </summary>
	public class PlayerTests
	{
		private TrainerForm form;
		private VirtualFormManager vm;
		private object player;
		private object navigator;
		private Board board;
		private Course course;

		/// <summary>Starts the trainer and signs in as the default user.</summary>
		private void SignIn()
		{
			form = Trainer.Start();
			vm = (VirtualFormManager) Trainer.Get(form, "vmanager");
			player = Trainer.Get(form, "playerForm");
			navigator = Trainer.Get(form, "navigatorForm");
			board = (Board) Trainer.Get(player, "board");
			course = ((ContentManager) Trainer.Get(form, "contentManager")).GetCourse(0);
			Trainer.Click(Trainer.Get(Trainer.Get(form, "accountForm"), "okButton"));
			Assert.Same(navigator, vm.ActiveForm);
		}

		/// <summary>Selects a node in the course's tree and presses a navigator button.</summary>
		private void Open(TreeNode node, string button)
		{
			((TreeView[]) Trainer.Get(navigator, "trees"))[0].SelectedNode = node;
			Trainer.Click(Trainer.Get(navigator, button));
		}

		private object Player(string field)
		{
			return Trainer.Get(player, field);
		}

		private string Info()
		{
			return ((Label) Player("infoLabel")).Text;
		}

		private static byte Sq(string name)
		{
			return (byte) ((name[1] - '1') * 8 + name[0] - 'a');
		}

		/// <summary>
		/// The player asks for a move. (The board alone does not tell: selecting the last move in
		/// the notation after a right one unlocks it during the delay.)
		/// </summary>
		private bool Asked()
		{
			return Info().EndsWith(" to move") && !board.Locked;
		}

		/// <summary>Waits for the player to ask for a move, then clicks from and to on the board.</summary>
		private void Play(string from, string to)
		{
			Assert.True(Trainer.PumpUntil(new Condition(Asked), 5000));
			int cell = (int) Trainer.Get(board, "cellSize");
			foreach (string name in new string[] {from, to})
			{
				int file = board.InvertBoard ? 7 - Sq(name) % 8 : Sq(name) % 8;
				int row = board.InvertBoard ? Sq(name) / 8 : 7 - Sq(name) / 8;
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 1 + file * cell + cell / 2, 1 + row * cell + cell / 2, 0);
				Trainer.Call(board, "OnMouseDown", e);
				Trainer.Call(board, "OnMouseUp", e);
			}
		}

		private bool Blinking()
		{
			return (int) Trainer.Get(board, "blinkCell") == Sq("e1");
		}

		private bool Prompted()
		{
			return board.Markers != null && board.Markers.Length > 0;
		}

		private bool Ended()
		{
			return Info() == "End of exercise";
		}

		private bool NextEnabled()
		{
			return ((Control) Player("nextButton")).Enabled;
		}

		private bool NavigatorBack()
		{
			return vm.ActiveForm == navigator;
		}

		[Fact]
		public void PractiseExercise()
		{
			SignIn();
			Open(course.PracticeData[0].TreeNode, "practiceButton");
			Assert.Same(player, vm.ActiveForm);
			Assert.Equal("White to move", Info());
			Play("e4", "e8");
			Assert.Equal("Right!", Info());
			// The reply Qd7xe8 is animated, then the next move is asked.
			Assert.True(Trainer.PumpUntil(new Condition(Asked), 5000));
			Assert.Equal(0x15, board.Position[Sq("e8")]);

			// Three wrong tries: a blink on the piece to move, then the arrow, then the answer.
			Play("e1", "e2");
			Assert.Equal("Wrong!", Info());
			Assert.True(Trainer.PumpUntil(new Condition(Blinking), 3000));
			Assert.Equal(0x04, board.Position[Sq("e1")]);
			Play("e1", "e2");
			Assert.True(Trainer.PumpUntil(new Condition(Prompted), 3000));
			LineMarker arrow = (LineMarker) board.Markers[0];
			Assert.Equal(Sq("e1"), arrow.From);
			Assert.Equal(Sq("e8"), arrow.To);
			Assert.Equal(LineMarkerType.Arrow, arrow.SubType);
			Play("e1", "e2");
			Assert.True(Trainer.PumpUntil(new Condition(Ended), 5000));
			Assert.Equal(0x04, board.Position[Sq("e8")]);
			Assert.Null(board.Markers);

			// 30 points less a third for each of the three errors; the result is saved.
			Assert.Equal("8/30", ((Label) Player("scoreLabel")).Text);
			AccountManager accounts = (AccountManager) Trainer.Get(form, "accountManager");
			ExerciseStatus status = accounts.ActiveUserStats.Statistics[0][0];
			Assert.Equal(8, status.Score);
			Assert.Equal(3, status.Penalty);
			Assert.True(status.Time > 0);
			Assert.Equal(Utils.SecondsToString(status.Time), ((Label) Player("timeLabel")).Text);
			AccountManager saved = new AccountManager((ContentManager) Trainer.Get(form, "contentManager"), Trainer.DataPath + "users.dat", null);
			saved.ActiveUser = accounts.ActiveUser;
			Assert.Equal(status, saved.ActiveUserStats.Statistics[0][0]);

			// Next stays in the theme; the one after it says the theme changes.
			Assert.False(((Control) Player("prevButton")).Enabled);
			Trainer.CloseDialogs();
			Trainer.Click(Player("nextButton"));
			Assert.Equal("Exercise 2", form.Text);
			Assert.Empty(Trainer.Dialogs);
			Trainer.Click(Player("nextButton"));
			Trainer.Pump(300);
			Assert.Equal("Exercise 3", form.Text);
			Assert.Equal(new object[] {"Next theme|Knight forks"}, Trainer.Dialogs.ToArray());
			Trainer.Click(Player("prevButton"));
			Trainer.Pump(300);
			Assert.Equal("Exercise 2", form.Text);
			Assert.Equal("Previous theme|Back rank mate", Trainer.Dialogs[1]);
			Trainer.End(form);
		}

		[Fact]
		public void StudyExample()
		{
			SignIn();
			// A double click on the example's node opens it.
			TreeView tree = ((TreeView[]) Trainer.Get(navigator, "trees"))[0];
			TreeNode node = course.TheoryData[0].TreeNode;
			tree.SelectedNode = node;
			Rectangle r = node.Bounds;
			Trainer.Call(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, r.X + 2, r.Y + r.Height / 2, 0));
			Assert.Same(player, vm.ActiveForm);
			// The diagram: two arrows and a cell.
			Assert.Equal(3, board.Markers.Length);
			Assert.Equal(0x05, board.Position[Sq("d3")]);

			Trainer.Click(Player("nextMoveButton"));
			Assert.Equal(0x05, board.Position[Sq("d8")]);
			Assert.Empty(board.Markers);
			Trainer.Click(Player("nextMoveButton"));
			Assert.Equal(0x15, board.Position[Sq("d8")]);
			Trainer.Click(Player("prevMoveButton"));
			Assert.Equal(0x05, board.Position[Sq("d8")]);

			// A click on the third move shows the mate and its marker.
			Notation notation = (Notation) Player("notation");
			foreach (Element el in notation.Elements)
			{
				if (el is MoveElement && ((MoveElement) el).Counter == 3)
				{
					Rectangle b = (Rectangle) Trainer.Get(el, "bounds");
					int top = ((ScrollBar) Trainer.Get(notation, "scrollBar")).Value;
					Trainer.Call(notation, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, b.X + 2, b.Y + b.Height / 2 - top, 0));
				}
			}
			Assert.Equal(3, notation.SelectedCounter);
			Assert.Equal(0x04, board.Position[Sq("d8")]);
			Assert.Equal(Sq("g8"), ((CellMarker) board.Markers[0]).Cell);
			Trainer.End(form);
		}

		[Fact]
		public void BuildAndRunTest()
		{
			SignIn();
			Open(course.PracticeData[0].TreeNode.Parent, "testButton");
			object test = Trainer.Get(navigator, "testForm");
			Assert.Same(test, vm.ActiveForm);
			// The whole course, new exercises, difficulty 30 to 40: exercises 1 and 2.
			Trainer.Click(Trainer.Get(test, "allThemesButton"));
			Trainer.Click(Trainer.Get(test, "newButton"));
			((ComboBox) Trainer.Get(test, "diffFromCombo")).SelectedIndex = 1;
			Slider slider = (Slider) Trainer.Get(test, "numberLevel");
			Control ok = (Control) Trainer.Get(test, "okButton");
			Trainer.Call(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 10, 0));
			Assert.False(ok.Enabled);
			Trainer.Call(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, slider.Width - 1, 10, 0));
			Assert.Equal("2", ((Label) Trainer.Get(test, "numberLabel")).Text);
			Trainer.Click(ok);
			Assert.Same(player, vm.ActiveForm);
			Assert.Equal("Exercise 1/2", form.Text);

			Play("e4", "e8");
			Play("e1", "e8");
			Assert.True(Trainer.PumpUntil(new Condition(NextEnabled), 5000));
			Trainer.Click(Player("nextButton"));
			Assert.Equal("Exercise 2/2", form.Text);
			Trainer.CloseDialogs();
			Play("d2", "d8");
			Play("d1", "d8");
			Assert.True(Trainer.PumpUntil(new Condition(NavigatorBack), 5000));
			Assert.Equal("Test results|All themes of the course\n\nExercises:\t2\nTest type:\tNew\nResult:\t100%", Trainer.Dialogs[0]);
			Trainer.End(form);
		}

		[Fact]
		public void NotationScreen()
		{
			SignIn();
			Open(course.PracticeData[1].TreeNode, "practiceButton");
			// The user's Qd2-d8, then the opponent's Rc8xd8.
			Play("d2", "d8");
			Assert.True(Trainer.PumpUntil(new Condition(Asked), 5000));
			Trainer.Click(Player("notationButton"));
			object screen = Player("notationForm");
			Assert.Same(screen, vm.ActiveForm);
			Assert.Equal("Exercise 2", ((Label) Trainer.Get(screen, "headerLabel")).Text);
			Notation notation = (Notation) Trainer.Get(screen, "notation");
			Assert.Equal(2, notation.SelectedCounter);
			Assert.Equal("Rc8xd8", Trainer.Get(notation.Elements[notation.Elements.Count - 1], "text"));
			Trainer.Click(Trainer.Get(screen, "backButton"));
			Assert.Same(player, vm.ActiveForm);
			Trainer.End(form);
		}

		[Fact]
		public void BoardSizeButtonCyclesAndSaves()
		{
			SignIn();
			Open(course.TheoryData[1].TreeNode, "theoryButton");
			Assert.Equal(8 * 24 + 2, board.Width);
			int[] widths = new int[] {8 * 18 + 2, 8 * 30 + 2, 8 * 24 + 2};
			BoardSize[] sizes = new BoardSize[] {BoardSize.Small, BoardSize.Large, BoardSize.Medium};
			for (int i = 0; i < 3; i++)
			{
				Trainer.Click(Player("advancedButton"));
				Assert.Equal(widths[i], board.Width);
				Assert.Equal(sizes[i] != BoardSize.Large, ((Control) Player("notation")).Visible);
				Options saved = new Options(Trainer.DataPath + "options.dat");
				saved.Load();
				Assert.Equal(sizes[i], saved.PlayerOptions.BoardSize);
			}
			Trainer.End(form);
		}

		[Fact]
		public void LandscapeLayout()
		{
			// Paths stored and data files removed as for any start; then a 320x240 screen.
			Trainer.End(Trainer.Start());
			Rectangle bounds = VirtualForm.ScreenBounds;
			bool portrait = VirtualForm.IsPortair;
			try
			{
				VirtualForm.ScreenBounds = new Rectangle(0, 0, 320, 240);
				VirtualForm.IsPortair = false;
				form = new TrainerForm();
				// On this 240x320 display TrainerForm's own Bounds line fires MainFormBase_Resize,
				// which takes 320x240 for a device turned back and restores portrait; so the
				// start's rotation step is run again on the landscape screen.
				VirtualForm.ScreenBounds = new Rectangle(0, 0, 320, 240);
				VirtualForm.IsPortair = false;
				Trainer.Call(form, "RotateForms");
				player = Trainer.Get(form, "playerForm");
				board = (Board) Player("board");
				Control notation = (Control) Player("notation");
				Assert.Equal(8 * 18 + 2, board.Width);
				Assert.Equal(board.Right + 4, notation.Left);
				Assert.Equal(board.Top, notation.Top);
				Assert.Equal(board.Height, notation.Height);
				Assert.False(((Control) Player("advancedButton")).Visible);
				// Shown, the player keeps its Board size item disabled.
				((VirtualForm) player).Show();
				Assert.False(((ContextMenu) Trainer.Get(form, "contextMenu")).MenuItems[1].Enabled);
				// A language change builds the items anew and keeps it so.
				Trainer.Click(((MenuItem) Trainer.Get(form, "miFileLanguage")).MenuItems[1]);
				Assert.False(((ContextMenu) Trainer.Get(form, "contextMenu")).MenuItems[1].Enabled);
				Assert.Equal(((VirtualFormManager) Trainer.Get(form, "vmanager")).LocaleManager["ADVANCED"], ((ContextMenu) Trainer.Get(form, "contextMenu")).MenuItems[1].Text);
				Assert.Equal(313, ((Control) Trainer.Get(Trainer.Get(form, "navigatorForm"), "combo")).Width);
				Trainer.End(form);
			}
			finally
			{
				VirtualForm.ScreenBounds = bounds;
				VirtualForm.IsPortair = portrait;
			}
		}
	}
}
