/*
 * Hosts the main window of a trainer. The static constructor stores default paths and language
 * settings in Config. The instance constructor loads options, locales and per-language content,
 * creates the account and task managers, and builds four virtual forms driven by one
 * VirtualFormManager. Control then passes between forms through the manager's FormClose event,
 * which vmanager_FormClose routes from the account form to the navigator, the player and back,
 * while the change-user and options dialogs return to whichever form was active. The shared
 * context menu is rebuilt whenever a form supplies its own items, and the active language selects
 * the ContentManager that every part uses.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using Rendario.Chess.Gamer;
using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Это основная форма любого тренажера.
	/// </summary>
	public abstract class MainFormBase : System.Windows.Forms.Form
	{
		/// <summary>
		/// Loaded from MediaPath in the constructor and handed to the account form as its splash
		/// image.
		/// </summary>
		protected Bitmap splashBitmap;
		private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ImageList tbImageList;
        protected System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem miFileChangeUser;
        private System.Windows.Forms.MenuItem miFileLanguage;
        private System.Windows.Forms.MenuItem miFileOptions;
        private System.Windows.Forms.MenuItem miFileSeparator;
        private System.Windows.Forms.MenuItem miFileExit;

		protected VirtualFormManager vmanager;
        protected PlayerVirtualForm playerForm;
        protected AccountVirtualForm accountForm;
        protected NavigatorVirtualForm navigatorForm;
        protected OptionsVirtualForm optionsForm;

		/// <summary>
		/// One ContentManager per locale language, in the same order as localeManager.Languages; a
		/// slot that LoadBases leaves null is skipped when switching language.
		/// </summary>
		protected ContentManager[] contentManagers;
		/// <summary>
		/// Current content, replaced by ChangeBaseLanguage and pushed from there to the task
		/// manager, navigator and player.
		/// </summary>
		protected ContentManager contentManager;
		
		protected AccountManager accountManager;
		protected TaskManager taskManager;
		protected LocaleManager localeManager;
        protected Options options;

		public Options Options
		{
			get
			{
				return options;
			}
		}

		/// <summary>
		/// Runs before any instance exists, so the Config keys the constructor reads (DataPath,
		/// MediaPath, DefaultLanguage, AllowChangeLanguage) are already set; s becomes the
		/// executing assembly's directory plus a backslash.
		/// </summary>
		static MainFormBase()
		{
            // базовые значения параметров
			string s = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
			s += "\\";
			string bp, mp, dp;

            bool win = true;
            switch (Precompile.Target)
            {
                case Target.CE:
                    s = "";
                    win = false;
                    break;
                case Target.Pocket:
                    win = false;
                    break;
            }
            win = true;

            // All three paths start from the same base, and the Data subfolders are appended only
            // when win is true.
            bp = s;
            mp = s; 
            dp = s;
            if (win)
            {
                bp += "\\Data\\Base\\";
                mp += "\\Data\\Media\\";
                dp += "\\Data\\";
            }

            Config.AddValue("BasePath", bp);
            Config.AddValue("MediaPath", mp);
            Config.AddValue("DataPath", dp);
			Config.AddValue("DefaultLanguage", "English");
			Config.AddValue("AllowChangeLanguage", true);
		}

		protected string captionStr = "Trainer Base Form";
		
        /// <summary>
        /// Главный конструктор.
        /// </summary>
        /// <param name="caption">Заголовок окна.</param>
        /// <param name="bitmapName">Имя картинки к стартовому экрану.</param>
		public MainFormBase(string caption, string bitmapName)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
            // Инициализация переменных
            //

			Rendario.Chess.Gamer.Move.NullMoveSymbol = "...";

			string dataPath = Config.GetString("DataPath");
			string mediaPath = Config.GetString("MediaPath");

			captionStr = caption;
            splashBitmap = new Bitmap(Config.GetValue("MediaPath") + bitmapName);

			// Options are loaded before the locale manager so that a stored language can be
			// applied to it a few lines below.
			options = new Options(dataPath + "options.dat");
            options.Load();
			localeManager = new LocaleManager(mediaPath + "lang.txt");
			// Sized by the number of locale languages; LoadBases fills it and must set index 0,
			// which the next lines read as a temporary choice until ChangeBaseLanguage runs at the
			// end.
			contentManagers = new ContentManager[localeManager.Languages.Length];

			LoadBases();
			contentManager = contentManagers[0];
			
			// назначаем язык из options-а
			if(options.ActiveLanguage != null)
			{
                // A stored language wins; otherwise the Config default is applied and written
                // back, so options always hold a language from here on.
                localeManager.ActiveLanguage = options.ActiveLanguage;
            }
            else
			{
				string defaultLang = Config.GetString("DefaultLanguage");
				localeManager.ActiveLanguage = defaultLang;
			    options.ActiveLanguage = defaultLang;
            }

			// InitMenu reads localized texts, so it must come after the active language is set.
			InitMenu();

			// создаем менеджера активных аккаунтов
			accountManager = new AccountManager(contentManager, dataPath + "users.dat", localeManager["DEFAULT_USER"]);
			
            // назначаем активного пользователя из options-а
			if(options.ActiveUser != null)
			{
                // A stored user is restored; otherwise the account manager's current user, such as
                // the default user it adds to an empty users file, is recorded in options.
                accountManager.ActiveUser = options.ActiveUser;
            }
            else
            {
				options.ActiveUser = accountManager.ActiveUser;
            }
            
            // Создаем таск-менеджер
            taskManager = new TaskManager(contentManager, accountManager);
			
			// Создаем менеджер форм
			vmanager = new VirtualFormManager(this, localeManager);
			// These handlers carry all navigation between the virtual forms and the context menu.
			vmanager.FormClose += new EventHandler(this.vmanager_FormClose);
			vmanager.MenuClick += new EventHandler(this.menuButton_Click);
            vmanager.ProvideCustomMenu += new ProvideCustomMenuEventHandler(vmanager_ProvideCustomMenu);
            
			// All four forms share one vmanager, and the player and navigator share the same
			// account and task managers.
			playerForm = new PlayerVirtualForm(vmanager, contentManager, accountManager, taskManager);
			accountForm = new AccountVirtualForm(vmanager, accountManager);
			navigatorForm = new NavigatorVirtualForm(vmanager, contentManager, accountManager, taskManager);
			optionsForm = new OptionsVirtualForm(vmanager);
			
            //
			// Инициализация форм
            //
			navigatorForm.Caption = captionStr;
			accountForm.Caption = captionStr;
			playerForm.Caption = captionStr;
			
            accountForm.SplashImage = splashBitmap;
            playerForm.Options = options;
            // Without the window header the window has no frame: the player then lays itself out
            // on the whole screen.
            FormBorderStyle = options.PlayerOptions.ShowWindowHeader ? FormBorderStyle.Sizable : FormBorderStyle.None;

			localeManager.ForceLanguageChanged();
			// Switches content to the active language; it must follow creation of taskManager,
			// navigatorForm and playerForm because it assigns to all three.
			ChangeBaseLanguage(localeManager.ActiveLanguage);

			// The account form is the first screen; previousForm is still null, so an OK there
			// leads to the navigator.
			accountForm.Show();

            // Attached only after all forms exist, since RotateForms touches each of them.
            this.Resize += new EventHandler(MainFormBase_Resize);
            if(!VirtualForm.IsPortair)
            {
                RotateForms();
            }
        }

        /// <summary>
        /// Acts only when the primary screen bounds equal the stored bounds with width and height
        /// swapped: stored 240x320 and screen now 320x240 stores the new bounds, flips IsPortair
        /// and rotates the forms; any other change returns at once.
        /// </summary>
        void MainFormBase_Resize(object sender, EventArgs e)
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            
            if(VirtualForm.ScreenBounds.Height != screen.Width
                || VirtualForm.ScreenBounds.Width != screen.Height)
            {
                return;
            }
      
            VirtualForm.ScreenBounds = screen;
            VirtualForm.IsPortair = !VirtualForm.IsPortair;

            RotateForms();
        }

        /// <summary>
        /// Landscape calls RotateForm on each of the four forms, portrait calls LoadPortair, in the
        /// same form order both ways.
        /// </summary>
        private void RotateForms()
        {
            if(!VirtualForm.IsPortair)
            {
                navigatorForm.RotateForm();
                accountForm.RotateForm();
                playerForm.RotateForm();
                optionsForm.RotateForm();
            }
            else
            {
                navigatorForm.LoadPortair();
                accountForm.LoadPortair();
                playerForm.LoadPortair();
                optionsForm.LoadPortair();
            }
        }

        /// <summary>
        /// After the first call, the change-user and options items are replaced by new instances
        /// that carry over Enabled and reattach their handlers, so an item disabled while a dialog
        /// is open stays disabled in a rebuilt menu.
        /// </summary>
        private void CreateMenuItems()
        {
            if(miFileChangeUser == null)
            {
                miFileChangeUser = new MenuItem();
                miFileChangeUser.Enabled = false;
                miFileChangeUser.Click += new System.EventHandler(this.miFileChangeUser_Click);
            }
            else
            {
                // Switch for CE
                MenuItem mi = new MenuItem();
                mi.Enabled = miFileChangeUser.Enabled;
                mi.Click += new System.EventHandler(this.miFileChangeUser_Click);
                miFileChangeUser = mi;
            }
            if(miFileOptions == null)
            {
                miFileOptions = new MenuItem();
                miFileOptions.Click += new System.EventHandler(this.miFileOptions_Click);
            }
            else
            {
                MenuItem mi = new MenuItem();
                mi.Enabled = miFileOptions.Enabled;
                mi.Click += new System.EventHandler(this.miFileOptions_Click);
                miFileOptions = mi;
            }
            // Language, separator and exit items are always new; all texts come from the locale on
            // each call, so a rebuilt menu follows the current language.
            miFileLanguage = new MenuItem();
            miFileSeparator = new MenuItem();
            miFileExit = new MenuItem();

            miFileExit.Click += new System.EventHandler(this.miFileExit_Click);
            miFileSeparator.Text = "-";

            // Must follow creation of miFileLanguage, since it fills that item's submenu.
            InitLanguageMenu();

            miFileExit.Text = localeManager["EXIT"];
            miFileChangeUser.Text = localeManager["CHANGE_USER"];
            miFileLanguage.Text = localeManager["LANGUAGE"];
            miFileOptions.Text = localeManager["OPTIONS"] + "...";
        }
        
        private void InitMenu()
        {
            CreateMenuItems();

            contextMenu = new ContextMenu();
            contextMenu.MenuItems.Add(miFileChangeUser);
            // AllowChangeLanguage is stored as a boolean by the static constructor, so the cast
            // succeeds.
            if((bool)Config.GetValue("AllowChangeLanguage"))
            {
                contextMenu.MenuItems.Add(miFileLanguage);
            }
            contextMenu.MenuItems.Add(miFileOptions);
            contextMenu.MenuItems.Add(miFileSeparator);
            contextMenu.MenuItems.Add(miFileExit);
        }
        
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (MainFormBase));
            this.imageList = new System.Windows.Forms.ImageList ();
            this.tbImageList = new System.Windows.Forms.ImageList ();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageSize = new System.Drawing.Size (14, 14);
            this.imageList.Images.Clear();
            this.imageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource"))));
            this.imageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource1"))));

            this.tbImageList.Images.Clear ();
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource2"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource3"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource4"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource5"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource6"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource7"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource8"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource9"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource10"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource11"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource12"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource13"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource14"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource15"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource16"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource17"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource18"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource19"))));
            this.tbImageList.Images.Add (((System.Drawing.Image) (resources.GetObject ("resource20"))));
            // 
            // MainFormBase
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Khaki;
            this.ClientSize = new System.Drawing.Size (240, 294);
            this.Name = "MainFormBase";
            this.Text = "Loading...";
            this.ResumeLayout(false);
		}
        #endregion

        private void miFileExit_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        
        private void miFileChangeUser_Click (object sender, EventArgs e)
        {
            // The active form and user are remembered so that closing the account form can decide
            // where to return; both menu items stay disabled until vmanager_FormClose enables them
            // again.
            previousForm = vmanager.ActiveForm;
            previousUser = accountManager.ActiveUser;
            
            accountForm.Show();
            miFileChangeUser.Enabled = false;
            miFileOptions.Enabled = false;
        }

        private void miFileOptions_Click (object sender, EventArgs e)
        {
            previousForm = vmanager.ActiveForm;
            // The dialog edits the player options; previousForm is where closing it returns.
            optionsForm.Options = this.options.PlayerOptions;
            optionsForm.Show();
            miFileOptions.Enabled = false;
            miFileChangeUser.Enabled = false;
        }

        /// <summary>
        /// Null until a change-user or options dialog is opened, which marks the startup pass
        /// through the account form.
        /// </summary>
        VirtualForm previousForm;
        string previousUser;

        /// <summary>
        /// Dispatches on the type of the form that closed; each branch chooses the next form to
        /// show.
        /// </summary>
        private void vmanager_FormClose(object sender, EventArgs e)
        {
            if(sender is AccountVirtualForm)
            {
                AccountVirtualForm form = (AccountVirtualForm)sender;
                if(form.DialogResult == DialogResult.OK)
                {
                    // Only an accepted account dialog updates the user stored in options.
                    Options.ActiveUser = accountManager.ActiveUser;
                }
                
                // At startup only OK moves on to the navigator, with cancel hidden so the user
                // cannot return to a form that never ran.
                if(previousForm == null)
                {
                    if(form.DialogResult == DialogResult.OK)
                    {
                        navigatorForm.CancelVisible = false;
                        navigatorForm.Show();
                    }
                }
                else
                {
                    if(form.DialogResult == DialogResult.OK)
                    {
                        string user = accountManager.ActiveUser;
                        // A different user gets a restarted navigator without cancel; the same
                        // user, or a cancelled dialog, returns to the form that was active before,
                        // for example the player in mid-task.
                        if(user != previousUser)
                        {
                            navigatorForm.CancelVisible = false;
                            navigatorForm.Show();
                            navigatorForm.Restart();
                        }
                        else
                        {
                            previousForm.Show();
                        }
                    }
                    else
                    {
                        previousForm.Show();
                    }
                }

                miFileChangeUser.Enabled = true;
                miFileOptions.Enabled = true;
            }
            else if(sender is NavigatorVirtualForm)
            {
                NavigatorVirtualForm form = (NavigatorVirtualForm)sender;
                if(form.DialogResult == DialogResult.OK)
                {
                    // OK starts a new task; after cancel the player is shown again in its current
                    // state.
                    playerForm.Start();
                }
                playerForm.Show();
            }
            else if(sender is PlayerVirtualForm)
            {
                // Once a test has ended, the navigator hides cancel so the finished test cannot be
                // reopened.
                if(taskManager.TaskMode == TaskMode.Test && taskManager.TestEnded())
                {
                    navigatorForm.CancelVisible = false;
                }
                
                navigatorForm.Show();
                navigatorForm.SelectActiveNode();
            }
            else if(sender is OptionsVirtualForm)
            {
                OptionsVirtualForm form = (OptionsVirtualForm)sender;
                if(form.DialogResult == DialogResult.OK)
                {
                    // Accepted options reach the player and the window border; in both cases the
                    // form active before the dialog is shown again.
                    options.PlayerOptions = form.Options;
                    playerForm.Options = options;
                    FormBorderStyle = options.PlayerOptions.ShowWindowHeader ? FormBorderStyle.Sizable : FormBorderStyle.None;
                }
                previousForm.Show ();
                miFileOptions.Enabled = true;
                miFileChangeUser.Enabled = true;
            }
        }

        /// <summary>
        /// Builds one item per locale language and checks only the one equal to ActiveLanguage.
        /// </summary>
        private void InitLanguageMenu( )
        {
            miFileLanguage.MenuItems.Clear();
            string[] languages = localeManager.Languages;
            foreach(string s in languages)
            {
                MenuItem lang = new MenuItem();
                lang.Text = s;
                lang.Click += new EventHandler(language_Click);
                if(s == localeManager.ActiveLanguage)
                {
                    lang.Checked = true;
                }
                miFileLanguage.MenuItems.Add(lang);
            }
        }

        private void language_Click(object sender, EventArgs e)
        {
            // Checks the clicked item and clears all others; only the clicked item updates locale,
            // options and content.
            foreach(MenuItem mi in miFileLanguage.MenuItems)
            {
                if(sender as MenuItem == mi)
                {
                    mi.Checked = true;
                    localeManager.ActiveLanguage = mi.Text;
                    this.Options.ActiveLanguage = mi.Text;
                    ChangeBaseLanguage(mi.Text);
                }
                else
                {
                    mi.Checked = false;
                }
            }
        }

		/// <summary>
		/// The language's position in Languages picks the content manager: with Languages English,
		/// Russian, "Russian" gives index 1, while an unknown name leaves index 0. A null slot
		/// returns and keeps the current content, and the active course index is copied so the same
		/// course stays selected.
		/// </summary>
		private void ChangeBaseLanguage(string language)
		{
			int index = 0;
			for(int i=0; i<localeManager.Languages.Length; i++)
			{
				if(localeManager.Languages[i] == language)
				{ 
					index = i;
					break;
				}
			}
			if(contentManagers[index] == null)
			{
				return;
			}

			contentManagers[index].ActiveCourseIndex = contentManager.ActiveCourseIndex;
			contentManager = contentManagers[index];
			taskManager.ContentManager = contentManager;
			navigatorForm.ContentManager = contentManager;
			playerForm.ContentManager = contentManager;
		}

        public void menuButton_Click(object sender, System.EventArgs e)
        {
            // Shown at offset 25,10 in the sender's client coordinates, so sender is expected to
            // be a Control.
            contextMenu.Show(sender as Control, new Point(25, 10));
        }

        /// <summary>
        /// Загружает необходимые базы.
        /// </summary>
        protected abstract void LoadBases();

        /// <summary>
        /// The context menu is rebuilt from scratch: the form's own items first, a separator only
        /// when items were given, then the standard items, which CreateMenuItems supplies as fresh
        /// instances so none sits in two menus.
        /// </summary>
        private void vmanager_ProvideCustomMenu(object sender, ProvideCustomMenuEventArgs args)
        {
            contextMenu.MenuItems.Clear();
            MenuItem[] items = args.Items;
            if(items != null)
            {
                foreach(MenuItem mi in items)
                {
                    contextMenu.MenuItems.Add(mi);
                }
                {
                    MenuItem separator = new MenuItem();
                    separator.Text = "-";
                    contextMenu.MenuItems.Add(separator);
                }
            }

            CreateMenuItems();
            contextMenu.MenuItems.Add(miFileChangeUser);
            if((bool)Config.GetValue("AllowChangeLanguage"))
            {
                contextMenu.MenuItems.Add(miFileLanguage);
            }
            contextMenu.MenuItems.Add(miFileOptions);
            contextMenu.MenuItems.Add(miFileSeparator);
            contextMenu.MenuItems.Add(miFileExit);
        }
	}
}
