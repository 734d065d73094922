/*
 * Tests the utility library's screen manager, locale lookup, account storage and time formatting.
 * LogForm hooks and the manager's FormClose and ProvideCustomMenu handlers all append to one
 * shared log. Each test clears that log and compares the exact sequence a call produces.
 * NewManager writes a two-language table to a fresh temporary file and builds a manager over the
 * given host form. Account tests subclass AccountManagerBase with a two-short record to check
 * names and per-user data across a save and reload.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Rendario.Utility;
using Xunit;

namespace Rendario.Utility.Tests
{
	public class UtilityTests
	{
		/// <summary>A screen that writes its hooks into a shared log.</summary>
		class LogForm : VirtualForm
		{
			/// <summary>
			/// Shared with the test class, so hooks from several screens interleave in one ordered
			/// list.
			/// </summary>
			public ArrayList Log;
			public string Name;
			public Button Button = new Button();
			public bool WithMenu;

			public LogForm(VirtualFormManager manager, string name, ArrayList log) : base(manager)
			{
				Name = name;
				Log = log;
				// The button lets tests see when a screen's controls are placed on or taken off
				// the host.
				AddControl(Button);
			}

			protected override void OnShow() { Log.Add(Name + ".show"); }
			protected override void OnClose() { Log.Add(Name + ".close"); }
			protected override void OnChildClose(VirtualForm form) { Log.Add(Name + ".child " + ((LogForm)form).Name); }
			/// <summary>
			/// Logs the looked-up text, which shows the language active when the hook ran.
			/// </summary>
			protected override void OnLanguageChanged() { Log.Add(Name + " " + Manager.LocaleManager["HELLO"]); }

			protected override MenuItem[] GetCustomMenuItems()
			{
				// Null means no custom items, which the handler logs as "menu none".
				if (!WithMenu)
					return null;
				return new MenuItem[] { new MenuItem(Manager.LocaleManager["HELLO"]) };
			}
		}

		ArrayList log = new ArrayList();

		private static string TempFile(string name)
		{
			// Each call uses a new GUID directory, so tests never share files.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}

		private VirtualFormManager NewManager(Form host)
		{
			string file = TempFile("lang.txt");
			// Tab-separated table: a header row of language names, then one row per key. ONLY has
			// an empty second-language cell. It is written with a UTF-8 byte order mark.
			File.WriteAllText(file, "KEY\tEnglish\tRussian\r\nHELLO\tHello\t\u041f\u0440\u0438\u0432\u0435\u0442\r\nONLY\tOnly\t\r\n", new UTF8Encoding(true));
			VirtualFormManager manager = new VirtualFormManager(host, new LocaleManager(file));
			manager.FormClose += new EventHandler(manager_FormClose);
			manager.ProvideCustomMenu += new ProvideCustomMenuEventHandler(manager_ProvideCustomMenu);
			return manager;
		}

		private void manager_FormClose(object sender, EventArgs e)
		{
			log.Add("FormClose " + ((LogForm)sender).Name);
		}

		private void manager_ProvideCustomMenu(object sender, ProvideCustomMenuEventArgs args)
		{
			log.Add("menu " + (args.Items == null ? "none" : args.Items[0].Text));
		}

		[Fact]
		public void LocaleLooksUpFallsBackAndChangesReachScreens()
		{
			Form host = new Form();
			VirtualFormManager manager = NewManager(host);
			LocaleManager locale = manager.LocaleManager;
			Assert.Equal(new string[] { "English", "Russian" }, locale.Languages);
			Assert.Equal("Hello", locale["HELLO"]);
			Assert.Equal("Only", locale["ONLY"]);
			// An unknown key comes back as the key itself.
			Assert.Equal("MISSING", locale["MISSING"]);

			LogForm a = new LogForm(manager, "a", log);
			LogForm b = new LogForm(manager, "b", log);
			b.WithMenu = true;
			b.Show();
			log.Clear();
			// Screen a was never shown but still hears of the change.
			locale.ActiveLanguage = "Russian";
			// every screen hears of it, then the shown screen's menu is rebuilt in the new language
			Assert.Equal(new object[] { "a \u041f\u0440\u0438\u0432\u0435\u0442", "b \u041f\u0440\u0438\u0432\u0435\u0442", "menu \u041f\u0440\u0438\u0432\u0435\u0442" }, log.ToArray());
			// An empty translation falls back to the key, not to the first language.
			Assert.Equal("ONLY", locale["ONLY"]);
			Assert.Equal("MISSING", locale["MISSING"]);

			log.Clear();
			locale.ActiveLanguage = "Russian";
			// Setting the language already active raises nothing, while ForceLanguageChanged
			// raises the same three entries anyway.
			Assert.Empty(log);
			locale.ForceLanguageChanged();
			Assert.Equal(3, log.Count);
		}

		[Fact]
		public void ShowAndCloseWithAndWithoutParent()
		{
			Form host = new Form();
			host.Show();
			VirtualFormManager manager = NewManager(host);
			LogForm parent = new LogForm(manager, "parent", log);
			LogForm child = new LogForm(manager, "child", log);
			child.Parent = parent;
			child.WithMenu = true;
			parent.Caption = "Parent";
			child.Caption = "Child";
			parent.Button.Visible = false;

			parent.Show();
			Assert.Same(parent, manager.ActiveForm);
			Assert.Equal("Parent", host.Text);
			Assert.Null(parent.MenuItems);
			child.Show();
			Assert.Equal("Child", host.Text);
			// Showing a child moves the host's caption and controls over to the child.
			Assert.False(host.Controls.Contains(parent.Button));
			Assert.True(host.Controls.Contains(child.Button));
			Assert.True(child.Button.Visible);
			Assert.Equal(new object[] { "parent.show", "menu none", "child.show", "menu Hello" }, log.ToArray());

			// a child's close tells the parent, then shows it; no FormClose
			log.Clear();
			child.Close();
			Assert.Equal(new object[] { "child.close", "parent.child child", "parent.show", "menu none" }, log.ToArray());
			Assert.Same(parent, manager.ActiveForm);
			Assert.True(host.Controls.Contains(parent.Button));
			Assert.False(host.Controls.Contains(child.Button));
			// The button the test hid stays hidden when the parent is shown again.
			Assert.False(parent.Button.Visible);

			log.Clear();
			parent.Close();
			// A screen without a parent raises FormClose when it closes.
			Assert.Equal(new object[] { "parent.close", "FormClose parent" }, log.ToArray());

			// the menu is raised again only for the screen shown
			log.Clear();
			child.ForceMenuChanged();
			parent.ForceMenuChanged();
			// After both closes, only the parent, the last screen shown, raises ProvideCustomMenu
			// again.
			Assert.Equal(new object[] { "menu none" }, log.ToArray());
			host.Close();
		}

		class Data : IUserData
		{
			public short[] Values = new short[2];
			public void LoadFrom(BinaryReader br) { Values[0] = br.ReadInt16(); Values[1] = br.ReadInt16(); }
			public void SaveTo(BinaryWriter bw) { bw.Write(Values[0]); bw.Write(Values[1]); }
		}

		class Accounts : AccountManagerBase
		{
			/// <summary>
			/// Loads users in the constructor. A file that does not exist yet gives no users, as
			/// the first assertion expects.
			/// </summary>
			public Accounts(string file) : base(file) { LoadUsers(); }
			protected override IUserData CreateEmptyUserDataObject() { return new Data(); }
			/// <summary>
			/// users is the base class's table, keyed by name.
			/// </summary>
			public Data Get(string name) { return (Data)users[name]; }
		}

		[Fact]
		public void UsersAndTheirDataSurviveSaveAndLoad()
		{
			string file = TempFile("users.dat");
			Accounts accounts = new Accounts(file);
			Assert.Empty(accounts.Names);
			accounts.AddUser("zoe");
			accounts.AddUser("amy");
			Assert.True(accounts.UserExists("zoe"));
			Assert.False(accounts.UserExists("bob"));
			// AddUser saved both
			Assert.Equal(new string[] { "amy", "zoe" }, new Accounts(file).Names);

			accounts.Get("zoe").Values[0] = 7;
			accounts.Get("zoe").Values[1] = -1;
			accounts.Get("amy").Values[1] = 300;
			accounts.ActiveUser = "zoe";
			Assert.Same(accounts.Get("zoe"), accounts.ActiveUserData);
			accounts.SaveUsers();

			Accounts loaded = new Accounts(file);
			Assert.Equal(new string[] { "amy", "zoe" }, loaded.Names);
			Assert.Equal(new short[] { 7, -1 }, loaded.Get("zoe").Values);
			// amy's first value was never set, so it reloads as 0. The values -1 and 300 check the
			// sign and values wider than one byte.
			Assert.Equal(new short[] { 0, 300 }, loaded.Get("amy").Values);
		}

		[Fact]
		public void SecondsToStringGivesHoursMinutesSeconds()
		{
			Assert.Equal("00:00:00", Utils.SecondsToString(0));
			// 3725 seconds = 3600 (1 h) + 120 (2 min) + 5 s.
			Assert.Equal("01:02:05", Utils.SecondsToString(3725));
		}
	}
}
