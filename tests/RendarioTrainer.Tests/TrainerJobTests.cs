/*
 * Drives the real TrainerForm through the Trainer helpers, which read private fields by
 * reflection, click controls and pump the message loop. Each test first calls Start. Start sets
 * form and vm, which every other helper reads, and starts the dialog timer, so message boxes
 * opened by clicks are closed and logged in Trainer.Dialogs as "caption|text". Tests then assert
 * on the screen the manager reports as active, on control texts and on the files the trainer
 * writes, and most finish with Trainer.End. The last test uses ContentManager directly, without a
 * form.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Rendario.Controls;
using Rendario.TrainingApps.Common;
using Rendario.Utility;
using Xunit;

namespace Rendario.TrainingApps.Trainer.Tests
{
	/// <summary>
	/// The trainer's jobs through TrainerForm as Main builds it: sign-in, users, the navigator,
	/// statistics, the filter, options, language, exit; and the course difficulties dump.
	/// </summary>
	public class TrainerJobTests
	{
		/// <summary>
		/// Set by Start and null until then, so Field and every helper built on it may only be
		/// called after Start.
		/// </summary>
		TrainerForm form;
		/// <summary>
		/// The trainer's screen manager, read from its private vmanager field. Tests compare its
		/// ActiveForm with the screen they expect.
		/// </summary>
		VirtualFormManager vm;

		/// <summary>
		/// Looks the name up through the form's base classes too. An unknown name throws
		/// ArgumentException.
		/// </summary>
		private object Field(string name)
		{
			return Trainer.Get(form, name);
		}

		private void Start()
		{
			// Trainer.Start deletes users.dat and options.dat first, so each test begins without
			// saved users or options.
			form = Trainer.Start();
			vm = (VirtualFormManager)Field("vmanager");
			// a message box left open would block the test
			Trainer.CloseDialogs();
		}

		/// <summary>Chooses the user at that place in the sign-in list and presses OK.</summary>
		private void SignIn(int index)
		{
			// Setting SelectedIndex and then clicking OK stands in for a user's choice. -1 clears
			// the choice.
			object account = Field("accountForm");
			((ComboBox)Trainer.Get(account, "userBox")).SelectedIndex = index;
			Trainer.Click(Trainer.Get(account, "okButton"));
		}

		private TreeViewBonus Tree()
		{
			// The navigator holds an array of trees and these tests use only the first. Its top
			// nodes are themes and their children are exercises.
			return ((TreeViewBonus[])Trainer.Get(Field("navigatorForm"), "trees"))[0];
		}

		private bool Visible(string button)
		{
			// Looks the button up by field name on the navigator. Tests use it to see which
			// actions the current tree selection offers.
			return ((Control)Trainer.Get(Field("navigatorForm"), button)).Visible;
		}

		private AccountManager Accounts()
		{
			return (AccountManager)Field("accountManager");
		}

		[Fact]
		public void SignInRefusesAnEmptyChoiceAndGuestOpensTheNavigator()
		{
			Start();
			object account = Field("accountForm");
			// The sign-in screen is the first one shown after Start, with Guest preselected.
			Assert.Same(account, vm.ActiveForm);
			ComboBox users = (ComboBox)Trainer.Get(account, "userBox");
			Assert.Equal("Guest", users.Text);
			// Clearing both the index and the text leaves no choice, so OK opens a message box
			// with an empty caption, logged as "|Please select a user", and sign-in stays active.
			users.SelectedIndex = -1;
			users.Text = "";
			Trainer.Click(Trainer.Get(account, "okButton"));
			Assert.Equal(new string[] { "|Please select a user" }, Trainer.Dialogs.ToArray(typeof(string)));
			Assert.Same(account, vm.ActiveForm);
			// A name that is not a user cannot be typed in.
			users.Text = "Boris";
			Trainer.Click(Trainer.Get(account, "okButton"));
			Assert.NotEqual("Boris", Accounts().ActiveUser);
			SignIn(0);
			Assert.Same(Field("navigatorForm"), vm.ActiveForm);
			// Signing in also copies the chosen name into the trainer's options.
			Assert.Equal("Guest", form.Options.ActiveUser);
			Trainer.End(form);
		}

		[Fact]
		public void NewUserRefusesEmptyAndExistingNamesAndSavesANewOne()
		{
			Start();
			object account = Field("accountForm");
			object newUser = Trainer.Get(account, "newUser");
			TextBox name = (TextBox)Trainer.Get(newUser, "userBox");
			Trainer.Click(Trainer.Get(account, "newButton"));
			Assert.Same(newUser, vm.ActiveForm);
			// With an empty name, OK keeps this screen up after a dialog. An existing name (Guest)
			// gives a dialog and returns to sign-in. A fresh name is added and preselected.
			Trainer.Click(Trainer.Get(newUser, "okButton"));
			Assert.Same(newUser, vm.ActiveForm);
			name.Text = "Guest";
			Trainer.Click(Trainer.Get(newUser, "okButton"));
			Assert.Same(account, vm.ActiveForm);
			Trainer.Click(Trainer.Get(account, "newButton"));
			name.Text = "Anna";
			Trainer.Click(Trainer.Get(newUser, "okButton"));
			// Exactly two dialogs are logged, in this order, so adding Anna raised none.
			Assert.Equal(new string[] { "|Please enter a user name", "|User Guest already exists" }, Trainer.Dialogs.ToArray(typeof(string)));
			Assert.Equal("Anna", ((ComboBox)Trainer.Get(account, "userBox")).Text);
			// A second AccountManager reading users.dat shows the name reached the disk: two
			// names, Anna among them.
			AccountManager saved = new AccountManager((ContentManager)Field("contentManager"), Trainer.DataPath + "users.dat", null);
			Assert.Equal(2, saved.Names.Length);
			Assert.True(saved.UserExists("Anna"));
			Trainer.End(form);
		}

		[Fact]
		public void ChangeUserFromTheMenuRestartsTheNavigator()
		{
			Start();
			object account = Field("accountForm");
			Trainer.Click(Trainer.Get(account, "newButton"));
			((TextBox)Trainer.Get(Trainer.Get(account, "newUser"), "userBox")).Text = "Anna";
			Trainer.Click(Trainer.Get(Trainer.Get(account, "newUser"), "okButton"));
			((ComboBox)Trainer.Get(account, "userBox")).SelectedItem = "Guest";
			Trainer.Click(Trainer.Get(account, "okButton"));
			Assert.Equal("Guest", Accounts().ActiveUser);
			TreeViewBonus tree = Tree();
			// Selects the second theme so the test can see the selection reset after the user
			// changes.
			tree.SelectedNode = tree.Nodes[1];
			Trainer.Click(Field("miFileChangeUser"));
			Assert.Same(account, vm.ActiveForm);
			// While the sign-in screen is up, Options is disabled. The end of the test checks that
			// Change User is enabled again.
			Assert.False(((MenuItem)Field("miFileOptions")).Enabled);
			((ComboBox)Trainer.Get(account, "userBox")).SelectedItem = "Anna";
			Trainer.Click(Trainer.Get(account, "okButton"));
			Assert.Same(Field("navigatorForm"), vm.ActiveForm);
			Assert.Equal("Anna", Accounts().ActiveUser);
			Assert.Equal("Anna", form.Options.ActiveUser);
			// Signing in as another user restarts the navigator, so the selection falls back to
			// the first theme.
			Assert.Same(tree.Nodes[0], tree.SelectedNode);
			Assert.True(((MenuItem)Field("miFileChangeUser")).Enabled);
			Trainer.End(form);
		}

		[Fact]
		public void NavigatorShowsTheCourseAndThemesAndOpensAnExercise()
		{
			Start();
			SignIn(0);
			ComboBox combo = (ComboBox)Trainer.Get(Field("navigatorForm"), "combo");
			Assert.Single(combo.Items);
			Assert.Equal("Chess Tactics", combo.Text);
			TreeViewBonus tree = Tree();
			Assert.True(tree.Visible);
			Assert.Equal("Back rank mate", tree.Nodes[0].Text);
			Assert.Equal("Knight forks", tree.Nodes[1].Text);
			tree.ExpandAll();
			// In the second theme, its first exercise offers only theory and its second only
			// practice. Selecting the theme itself offers practice, theory and test.
			tree.SelectedNode = tree.Nodes[1].Nodes[0];
			Assert.False(Visible("practiceButton"));
			Assert.True(Visible("theoryButton"));
			tree.SelectedNode = tree.Nodes[1].Nodes[1];
			Assert.True(Visible("practiceButton"));
			Assert.False(Visible("theoryButton"));
			tree.SelectedNode = tree.Nodes[1];
			Assert.True(Visible("practiceButton") && Visible("theoryButton") && Visible("testButton"));
			Trainer.Pump(100);
			TreeNode node = tree.Nodes[1].Nodes[2];
			// A left-button MouseDown with a click count of 2, inside the node's bounds, acts as a
			// double click. It opens that exercise in practice mode.
			Trainer.Call(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, node.Bounds.X + 5, node.Bounds.Y + 3, 0));
			Trainer.Pump(100);
			TaskManager tasks = (TaskManager)Field("taskManager");
			Assert.Same(Field("playerForm"), vm.ActiveForm);
			Assert.Equal(TaskMode.Practice, tasks.TaskMode);
			Assert.Equal(3, tasks.ActiveExercise);
			Trainer.End(form);
		}

		[Fact]
		public void StatisticsShowTheSavedResultsPerCourseThemeAndExercise()
		{
			Start();
			SignIn(0);
			ExerciseStatus status = new ExerciseStatus();
			status.Score = 3;
			status.Total = 4;
			status.Time = 65;
			status.Penalty = 2;
			// Saves results straight through the account manager. The first entry is 3 of 4
			// points, 65 seconds and penalty 2. The second is 1 of 2 with the same time and
			// penalty.
			Accounts().SaveExerciseStatus(null, 0, 1, status);
			status.Score = 1;
			status.Total = 2;
			Accounts().SaveExerciseStatus(null, 0, 2, status);
			Trainer.Click(Trainer.Get(Field("navigatorForm"), "statsButton"));
			object stats = Trainer.Get(Field("navigatorForm"), "statsForm");
			Assert.Same(stats, vm.ActiveForm);
			Assert.Equal("Chess Tactics", ((ComboBox)Trainer.Get(stats, "courseCombo")).Text);
			ComboBox themes = (ComboBox)Trainer.Get(stats, "themeCombo");
			Assert.Equal("Back rank mate", themes.Text);
			string[] labels = new string[] { "solvedLabel", "successLabel", "scoreLabel", "exerciseSuccessLabel", "penaltyLabel", "timeLabel" };
			string shown = ((ComboBox)Trainer.Get(stats, "exerciseCombo")).Text;
			foreach (string label in labels)
				shown += "|" + ((Label)Trainer.Get(stats, label)).Text;
			// Traced: the first theme shows exercise index 1, labelled from one with a leading
			// space. One of its two exercises is solved, 3/4 gives 75% for success and score, and
			// 65 seconds becomes 00:01:05.
			Assert.Equal(" Exercise 2|1 of 2|75%|3 of 4|75%|2|00:01:05", shown);
			themes.SelectedIndex = 1;
			Assert.Equal("Knight forks", themes.Text);
			// The second theme holds exercise index 2, whose 1 of 2 gives 50%.
			Assert.Equal("50%", ((Label)Trainer.Get(stats, "successLabel")).Text);
			Assert.Equal(" Exercise 3", ((ComboBox)Trainer.Get(stats, "exerciseCombo")).Text);
			Trainer.Click(Trainer.Get(stats, "backButton"));
			Assert.Same(Field("navigatorForm"), vm.ActiveForm);
			Trainer.End(form);
		}

		[Fact]
		public void FilterChangesWhichExercisesPracticeTakes()
		{
			Start();
			SignIn(0);
			object navigator = Field("navigatorForm");
			object filter = Trainer.Get(navigator, "filterForm");
			TaskManager tasks = (TaskManager)Field("taskManager");
			// While an exercise runs the navigator offers Cancel; accepting a filter takes it away.
			Tree().SelectedNode = Tree().Nodes[1];
			// Practice, then the player's navigator button, returns to the navigator with the
			// exercise still running.
			Trainer.Click(Trainer.Get(navigator, "practiceButton"));
			Trainer.Click(Trainer.Get(Field("playerForm"), "navigatorButton"));
			Assert.True(Visible("cancelButton"));
			Trainer.Click(Trainer.Get(navigator, "filterButton"));
			Assert.Same(filter, vm.ActiveForm);
			((CheckBox)Trainer.Get(filter, "useFilterBox")).Checked = true;
			ComboBox to = (ComboBox)Trainer.Get(filter, "diffToCombo");
			// The upper difficulty list has three entries. Choosing the first sets the filter's
			// maximum to 20, as asserted below.
			Assert.Equal(3, to.Items.Count);
			to.SelectedIndex = 0;
			Trainer.Click(Trainer.Get(filter, "okButton"));
			Assert.Same(navigator, vm.ActiveForm);
			Assert.False(Visible("cancelButton"));
			// Accepting the filter also removes the cancel item from the trainer's context menu.
			Assert.False(((ContextMenu)Field("contextMenu")).MenuItems.Contains((MenuItem)Trainer.Get(navigator, "miCancel")));
			Assert.Equal((short)20, tasks.Filter.MaxDifficulty);
			// Only the third exercise is as easy as 20: practice from the first theme opens it.
			Tree().SelectedNode = Tree().Nodes[0];
			Trainer.Click(Trainer.Get(navigator, "practiceButton"));
			Assert.Same(Field("playerForm"), vm.ActiveForm);
			// ActiveExercise counts from zero, so 2 is the third exercise.
			Assert.Equal(2, tasks.ActiveExercise);
			Trainer.End(form);
		}

		[Fact]
		public void OptionsApplyKeepsAndSavesBackRestores()
		{
			Start();
			SignIn(0);
			object options = Field("optionsForm");
			Trainer.Click(Field("miFileOptions"));
			Assert.Same(options, vm.ActiveForm);
			((RadioButton)Trainer.Get(options, "mediumSizeButton")).Checked = true;
			((CheckBox)Trainer.Get(options, "invertBoardBox")).Checked = false;
			((CheckBox)Trainer.Get(options, "showHighlightedBox")).Checked = true;
			((CheckBox)Trainer.Get(options, "showWindowHeaderBox")).Checked = false;
			Trainer.Click(Trainer.Get(options, "okButton"));
			Assert.Same(Field("navigatorForm"), vm.ActiveForm);
			// A fresh Options read from options.dat must match the live options, which shows that
			// OK both applied and saved them.
			Options saved = new Options(Trainer.DataPath + "options.dat");
			saved.Load();
			PlayerOptions[] both = new PlayerOptions[] { form.Options.PlayerOptions, saved.PlayerOptions };
			foreach (PlayerOptions o in both)
				Assert.Equal("Medium False True False", o.BoardSize + " " + o.InvertBoard + " " + o.ShowHighlighted + " " + o.ShowWindowHeader);
			// At the medium size the player's board is expected to be 8 * 24 + 2 = 194 pixels
			// wide.
			Assert.Equal(8 * 24 + 2, ((Control)Trainer.Get(Field("playerForm"), "board")).Width);
			// Without the header the player's status row, moved down, stays in the window.
			Assert.True(((Control)Trainer.Get(Field("playerForm"), "scoreLabel")).Bottom <= form.ClientSize.Height);

			Trainer.Click(Field("miFileOptions"));
			// Reopening shows the applied choice. The changes made next are dropped by Back.
			Assert.True(((RadioButton)Trainer.Get(options, "mediumSizeButton")).Checked);
			((RadioButton)Trainer.Get(options, "smallSizeButton")).Checked = true;
			((CheckBox)Trainer.Get(options, "invertBoardBox")).Checked = true;
			Trainer.Click(Trainer.Get(options, "backButton"));
			Assert.Same(Field("navigatorForm"), vm.ActiveForm);
			// Back resets the controls to the applied values, and neither the live nor the saved
			// options take the small size.
			Assert.True(((RadioButton)Trainer.Get(options, "mediumSizeButton")).Checked);
			Assert.False(((CheckBox)Trainer.Get(options, "invertBoardBox")).Checked);
			saved.Load();
			Assert.Equal(BoardSize.Medium, form.Options.PlayerOptions.BoardSize);
			Assert.Equal(BoardSize.Medium, saved.PlayerOptions.BoardSize);
			Trainer.End(form);
		}

		[Fact]
		public void LanguageMenuSwitchesTextsAndCourseTitles()
		{
			Start();
			SignIn(0);
			// The second language item switches to Russian. The expected title and first theme
			// come from course_Russian.txt, with the theme line trimmed, and the choice is saved
			// to options.dat.
			Trainer.Click(((MenuItem)Field("miFileLanguage")).MenuItems[1]);
			object navigator = Field("navigatorForm");
			string[] russian = File.ReadAllLines(Trainer.DataPath + "Base" + Path.DirectorySeparatorChar + "course_Russian.txt");
			Assert.Equal(russian[0], ((ComboBox)Trainer.Get(navigator, "combo")).Text);
			Assert.Equal(russian[1].Trim(), Tree().Nodes[0].Text);
			Assert.Equal("\u041c\u0435\u043d\u044e", ((Button)Trainer.Get(navigator, "menuButton")).Text);
			Options saved = new Options(Trainer.DataPath + "options.dat");
			saved.Load();
			Assert.Equal("Russian", saved.ActiveLanguage);
			Trainer.End(form);
		}

		[Fact]
		public void ExitFromTheMenuClosesTheTrainer()
		{
			Start();
			SignIn(0);
			Trainer.Click(Field("miFileExit"));
			// Exit already disposed the form, so this test does not call Trainer.End.
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void DumpCourseDifficultiesWritesTheShippedDifficultyFile()
		{
			string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Base") + Path.DirectorySeparatorChar;
			ContentManager content = new ContentManager();
			content.AddBase(dir + "base.txt", dir + "course_English.txt", dir + "course.dif");
			// DumpCourseDifficulties writes course1.txt into the current directory. The test
			// therefore moves to a fresh temporary directory and restores the old one in finally,
			// even if the dump throws.
			string cwd = Directory.GetCurrentDirectory();
			string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(temp);
			try
			{
				Directory.SetCurrentDirectory(temp);
				content.DumpCourseDifficulties();
			}
			finally
			{
				Directory.SetCurrentDirectory(cwd);
			}
			// The dumped file must equal course.dif byte for byte.
			Assert.Equal(File.ReadAllBytes(dir + "course.dif"), File.ReadAllBytes(Path.Combine(temp, "course1.txt")));
			// Blank lines and lines of tabs in a course file are skipped.
			string[] lines = File.ReadAllLines(dir + "course_English.txt");
			string spaced = Path.Combine(temp, "spaced.txt");
			// Rebuilds the course file with an empty line after the title and a line of two tabs
			// between each later pair of lines, then checks that the counts still match.
			File.WriteAllText(spaced, lines[0] + "\n\n" + String.Join("\n\t\t\n", lines, 1, lines.Length - 1) + "\n");
			Course course = new ContentManager().AddCourse(spaced);
			Assert.Equal(content.GetCourse(0).TotalExercises, course.TotalExercises);
			Assert.Equal(content.GetCourse(0).TotalExamples, course.TotalExamples);
		}
	}
}
