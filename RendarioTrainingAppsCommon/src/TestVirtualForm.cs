/*
 * Sets up a test: the user narrows a course's exercises by scope (the current theme or the whole
 * course), by kind (unsolved, all, or scored with a penalty) and by an inclusive difficulty range,
 * then picks on a slider how many to take. The constructor builds the controls, fills the
 * difficulty combos and fits the layout to the screen, while LoadData sets the theme, course and
 * defaults before each showing. Every filter change runs FillForm, which rebuilds the list of
 * matching exercise indices and sets the slider's range to its count. After OK, TestInfo reports
 * the choice and trims that list to a random selection of the slider's size.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Rendario.Utility;
using Rendario.Controls;
using System.Resources;
using NineRays.Instrumentation;

namespace Rendario.TrainingApps.Common
{
	#region TestVirtualForm
	public class TestVirtualForm : VirtualForm
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// The steps run in order: the controls must exist before the combos are filled and before
		/// the resolution pass rescales them. Selecting in the combos can already raise their
		/// change handlers and so run FillForm, with course index 0 at this point.
		/// </summary>
		public TestVirtualForm( VirtualFormManager manager, ContentManager contentManager, 
			AccountManager accountManager ) : base( manager )
		{
			Caption = "Test";
			this.contentManager = contentManager;
			this.accountManager = accountManager;

			InitControls();
			InitButtons();

			FillComboBoxes();

			CheckScreenResolution();

			SavePortair();
		}
		/// <summary>
		/// Finds the lowest MinDifficulty and the highest MaxDifficulty over all courses and offers
		/// every tenth value from that minimum, boxed as short, which FillForm and the combo
		/// handlers unbox. For example, courses covering 10–50 and 20–65 give the items 10, 20 up
		/// to 60; 65 is not offered because the next step would pass it. The widest range starts
		/// selected.
		/// </summary>
		private void FillComboBoxes()
		{
			short minDiff = short.MaxValue;
			short maxDiff = short.MinValue;
			for( int i = 0; i < contentManager.CourseCount; i++ )
			{
				short from = contentManager.GetCourse( i ).MinDifficulty;
				short to = contentManager.GetCourse( i ).MaxDifficulty;
				if( from < minDiff )
					minDiff = from;
				if( to > maxDiff )
					maxDiff = to;
			}

			diffFromCombo.Items.Clear();
			diffToCombo.Items.Clear();
			for( short diff = minDiff; diff <= maxDiff; diff += 10 )
			{
				diffFromCombo.Items.Add ( diff );
				diffToCombo.Items.Add   ( diff );
			}
			diffFromCombo.SelectedIndex = 0;
			diffToCombo.SelectedIndex = diffToCombo.Items.Count - 1;
		}

		#endregion

		/// <summary>
		/// The OK and Back menu entries use the same handlers as the on-screen buttons, so either
		/// path closes the dialog with the same result.
		/// </summary>
		protected override MenuItem[] GetCustomMenuItems()
		{
			ArrayList list = new ArrayList();

			miOk   = new MenuItem();
			miBack = new MenuItem();
			
			miOk.Click   += new EventHandler( okButton_Click );
			miBack.Click += new EventHandler( backButton_Click );

			miOk.Text   = Manager.LocaleManager[ "OK"   ];
			miBack.Text = Manager.LocaleManager[ "BACK" ];

			list.Add( miOk   );
			list.Add( miBack );

			return ( MenuItem[] )list.ToArray( typeof( MenuItem ) );
		}
		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged();
			LocaleManager lm = Manager.LocaleManager;

			Caption = lm[ "TEST" ];

			menuButton.		   Text = lm[ "MENU"   ];
			themeStaticLabel.  Text = lm[ "THEME"  ] + ':';
			// While the current theme is chosen, the label shows the theme name, so it is only
			// replaced by the localized all-themes text in the other case.
			if( allThemesButton.Checked )
			themeLabel.		   Text = lm[ "ALL_THEMES_IN_COURSE" ];
			curThemeButton.	   Text = lm[ "CURRENT_THEME" ];
			allThemesButton.   Text = lm[ "ALL_THEMES"    ];
			exerciseStaticLabel.Text = lm[ "EXERCISES" ] + ':';
			newButton.		   Text = lm[ "NEW_EXERCISES"		 ];
			allButton.		   Text = lm[ "ALL_EXERCISES"		 ];
			errButton.		   Text = lm[ "ERRONEOUS_EXERCISES"  ];
			numberStaticLabel. Text = lm[ "NUMBER_OF_EXERCISES" ] + ':';
			diffStaticLabel.   Text = lm[ "DIFFICULTY" ] + ':';
			diffFromLabel.	   Text = lm[ "FROM2"] ;
			diffToLabel.	   Text = lm[ "TO"	];
			okButton.Text = lm[ "START_TEST" ];
		}

		/// <summary>
		/// Вызывается перед вызовом диалога.
		/// </summary>
		/// <param name="themeName">Название текущей темы</param>
		public void LoadData( string themeName, ThemeTag themeStats, int courseIndex )
		{
			this.themeName = themeName;
			this.themeStats = themeStats;

			themeLabel.Text = themeName;
			// Each call resets the filters to the current theme and all exercises; setting Checked
			// does not raise the radio buttons' Click handlers, so no FillForm runs here.
			curThemeButton.Checked = true;
			allButton.Checked = true;

			// The change handlers are detached while both combos go back to the full range, so
			// FillForm does not run with the course index left from before, which is only set
			// below; FillForm then runs once with all the new values.
			diffFromCombo.SelectedIndexChanged -= new EventHandler( diffFromCombo_SelectedIndexChanged );
			diffToCombo.SelectedIndexChanged -= new EventHandler( diffToCombo_SelectedIndexChanged );
			diffFromCombo.SelectedIndex = 0;
			diffToCombo.SelectedIndex = diffToCombo.Items.Count - 1;
			diffFromCombo.SelectedIndexChanged += new EventHandler( diffFromCombo_SelectedIndexChanged );
			diffToCombo.SelectedIndexChanged += new EventHandler( diffToCombo_SelectedIndexChanged );

			this.courseIndex = courseIndex;

			FillForm();

			// The default count depends on the slider maximum that FillForm has just set.
			InitNumberLevelValue();
		}
		/// <summary>
		/// Defaults the count to 10, or to the whole subset if it is smaller: 4 matches give 4, 30
		/// give 10. A disabled slider means nothing matched, so the count is 0.
		/// </summary>
		private void InitNumberLevelValue()
		{
			if( numberLevel.Maximum > 10 )
				numberLevel.Value = 10;
			else numberLevel.Value = numberLevel.Maximum;

			if( !numberLevel.Enabled )
				numberLevel.Value = 0;
		}
		private void SetupNumberLevel( int maximum )
		{
			// подстроиться под новые значения
			if( numberLevel.Value > maximum )
				numberLevel.Value = maximum;
			// An empty subset still gets a maximum of 1, since the value was already clamped to 0;
			// the slider is disabled and its end label reads 0.
			if( maximum == 0 )
			{
				maximum++;
				numberLevel.Enabled = false;
			}
			else numberLevel.Enabled = true;
			numberLevel.Maximum = maximum;

			string[] labels = new string[2];
			labels[0] = "  0";
			if( numberLevel.Enabled )
				labels[1] = maximum.ToString();
			else
				labels[1] = "0";
			// The end label gets more trailing spaces the more digits it has: 7 gets one, 45 two,
			// 250 four and 1217 six.
			if( maximum > 999 )
				labels[1] += "      ";
			else
			if( maximum > 99 )
				labels[1] += "    ";
			else
			if( maximum > 9 )
				labels[1] += "  ";
			else
				labels[1] += " ";
			numberLevel.Labels = labels;
		}
		/// <summary>
		/// Rebuilds exerciseSubset as the ascending indices that pass the scope, kind and
		/// difficulty filters and whose navigator tree node is not colored as unavailable, then
		/// gives the slider that count as its maximum. The user's statistics and the course's
		/// practice entries are indexed in parallel by exercise index.
		/// </summary>
		private void FillForm()
		{
			UserStatistics userStats = accountManager.ActiveUserStats;
			// Without an active user the previous subset and slider range stay unchanged.
			if( userStats == null ) return;

			ExerciseStatus[] ex = userStats.Statistics[ courseIndex ];

			exerciseSubset = new ArrayList();

			// выбранные темы
			int from, to;
			// The index range is half-open: a theme with FirstExercise 20 and TotalExercises 15
			// covers indices 20 to 34.
			if( curThemeButton.Checked )
			{
				themeLabel.Text = themeName;
				from = themeStats.FirstExercise;
				to   = themeStats.FirstExercise + themeStats.TotalExercises;
			}
			else
			{
				themeLabel.Text = Manager.LocaleManager[ "ALL_THEMES_IN_COURSE" ];
				from = 0;
				to   = contentManager.GetCourse( courseIndex ).TotalExercises;
			}

			// The combo items were added as boxed shorts, so they must be unboxed as short.
			short fromDiff = ( short )diffFromCombo.SelectedItem;
			short toDiff   = ( short )diffToCombo.SelectedItem;

			PracticeEntry[] entries = contentManager.GetCourse( courseIndex ).PracticeData;

			// A Score of -1 marks an exercise that has never been tried, the value UserStatistics
			// gives every exercise at the start.
			if( newButton.Checked )
			{
				for( int i = from; i < to; i++ )
				{
					if( ex[i].Score == -1 && entries[i].Difficulty >= fromDiff && entries[i].Difficulty <= toDiff 
						&& entries[i].TreeNode.ForeColor != NavigatorVirtualForm.color_NonAvailable )
						exerciseSubset.Add( i );
				}
			}
			else
			if( allButton.Checked )
			{
				for( int i = from; i < to; i++ )
				{
					if( entries[i].Difficulty >= fromDiff && entries[i].Difficulty <= toDiff 
						&& entries[i].TreeNode.ForeColor != NavigatorVirtualForm.color_NonAvailable )
						exerciseSubset.Add( i );
				}
			}
			else
			{
				// The erroneous kind takes exercises that have a score and a positive penalty.
				for( int i = from; i < to; i++ )
				{
					if( ex[i].Score >= 0 && ex[i].Penalty > 0 && entries[i].Difficulty >= fromDiff && 
						entries[i].Difficulty <= toDiff 
						&& entries[i].TreeNode.ForeColor != NavigatorVirtualForm.color_NonAvailable )
						exerciseSubset.Add( i );
				}
			}
			SetupNumberLevel( exerciseSubset.Count );
		}
		/// <summary>
		/// After the base method, the difficulty heading goes back to top-left alignment, undoing
		/// the centering that RotateForm applies.
		/// </summary>
		public override void LoadPortair()
		{
			base.LoadPortair();
			diffStaticLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
		}
		/// <summary>
		/// Lays the controls out in two columns: the theme panel, exercise kinds and count slider
		/// on the left, and the difficulty block to the right of the theme panel. Each control is
		/// placed relative to controls moved before it, so the statements depend on their order.
		/// Layout on the host is suspended around the moves.
		/// </summary>
		public override void RotateForm()
		{
			Manager.Host.SuspendLayout();

			// Height when IsPortair holds and Width otherwise, used as the width to fill: 320
			// gives a theme heading 53 wide, radio buttons 136 wide and a slider 313 wide.
			int screenHeight = IsPortair? ScreenBounds.Height: ScreenBounds.Width;

			// The buttons sit at four fifths of the bounds height minus 2, so a height of 240 puts
			// them at y 190.
			menuButton.Location = new Point( menuButton.Location.X, ScreenBounds.Height * 4 / 5 - 2 );
			backButton.Location = new Point( backButton.Location.X, menuButton.Location.Y );
			okButton.Location = new Point( okButton.Location.X, menuButton.Location.Y );

			#region Theme groupbox
			themeStaticLabel.Width = screenHeight / 6;
			themeLabel.Location = new Point( themeStaticLabel.Right, themeStaticLabel.Location.Y );
			themeLabel.Width = screenHeight - themeStaticLabel.Width;
			
			curThemeButton.Width = screenHeight * 17 / 40;
			allThemesButton.Width = curThemeButton.Width;
			themePanel.Size = new Size( curThemeButton.Width, curThemeButton.Height + allThemesButton.Height + 4 );
			themePanel.Location = new Point( themeStaticLabel.Location.X, themeStaticLabel.Bottom );
			#endregion
			#region Exercises groupbox
			exerciseStaticLabel.Location = new Point( themePanel.Location.X, themePanel.Bottom );
			exerciseStaticLabel.Size = new Size( screenHeight / 3, exerciseStaticLabel.Height );

			newButton.Location = new Point( exerciseStaticLabel.Location.X, exerciseStaticLabel.Bottom );
			allButton.Location = new Point( exerciseStaticLabel.Location.X, newButton.Bottom );
			errButton.Location = new Point( exerciseStaticLabel.Location.X, allButton.Bottom );
			#endregion
			#region Difficult groupbox
			diffStaticLabel.Location = new Point( themePanel.Right, themeLabel.Bottom );
			diffStaticLabel.TextAlign = ContentAlignment.TopCenter;
				diffStaticLabel.Width = ( screenHeight - diffStaticLabel.Left );
			diffFromLabel.Location = new Point( diffStaticLabel.Location.X, diffStaticLabel.Bottom );
			diffFromCombo.Location = new Point( diffFromLabel.Right + 2, diffFromLabel.Location.Y );
			diffToLabel.Location = new Point( diffFromCombo.Right + 2, diffFromLabel.Location.Y );
			diffToCombo.Location = new Point( diffToLabel.Right + 2, diffFromLabel.Location.Y );
			#endregion
			#region NumberLevel groupbox
			numberStaticLabel.Location = new Point( themeStaticLabel.Location.X, 
				errButton.Bottom );
			numberLabel.Location = new Point( numberStaticLabel.Right, numberStaticLabel.Location.Y );
			numberLabel.Width = screenHeight - numberStaticLabel.Right;
			numberLevel.Location = new Point( numberStaticLabel.Location.X, 
				numberStaticLabel.Bottom );
			numberLevel.Width = screenHeight * 49 / 50;
			#endregion
			Manager.Host.ResumeLayout();
		}
		/// <summary>
		/// Fits the fixed starting layout to the screen. On a 480x640 screen the theme panel's
		/// radio buttons, the slider's bar, knob and scale, and the two button images are all
		/// doubled.
		/// </summary>
		public override void CheckScreenResolution()
		{
			base.CheckScreenResolution();

			int mult = VirtualForm.Is480x640? 2: 1;
			int screenWidth = IsPortair? ScreenBounds.Width: ScreenBounds.Height;
			int screenHeight = IsPortair? ScreenBounds.Height: ScreenBounds.Width;

			// The buttons go to 17/20 of screenHeight minus 2, so 320 puts them at y 270.
			menuButton.Location = new Point( menuButton.Location.X, screenHeight * 17 / 20 - 2 );
			backButton.Location = new Point( backButton.Location.X, menuButton.Location.Y );
			okButton.Location = new Point( okButton.Location.X, menuButton.Location.Y );

			#region Theme groupbox
			Control con = null;
			int i;
			// Scales each radio button in the theme panel by mult, then sizes the panel to the
			// scaled buttons and stacks them from its top-left corner.
			for( i = 0; i < themePanel.Controls.Count; i++ )
			{
				con = themePanel.Controls[i];
				con.Location = new Point( con.Location.X * mult, con.Location.Y * mult );
				con.Size = new Size( con.Size.Width * mult, con.Size.Height * mult );
			}
			themePanel.Size = new Size( curThemeButton.Width, curThemeButton.Height + allThemesButton.Height + 4 );
			themePanel.Location = new Point( themeLabel.Location.X, themeLabel.Bottom );
			curThemeButton.Location = new Point( 0, 0 );
			allThemesButton.Location = new Point( curThemeButton.Location.X, curThemeButton.Bottom );
			#endregion
			#region NumberLevel groupbox
			numberLevel.Location = new Point( 2, numberLevel.Location.Y );
			numberLevel.Width = screenWidth * 49 / 50;
			if( VirtualForm.Is480x640 )
			{
				numberLevel.BarWidth *= 2;
				// The knob is doubled in width but only made 1.6 times as tall, so 10x10 becomes
				// 20x16.
				numberLevel.SliderSize = new System.Drawing.Size( 
					numberLevel.SliderSize.Width * 2, numberLevel.SliderSize.Height * 2 * 4 / 5 );
				numberLevel.ScaleWidth *= 2;
				// The button images are passed through an ImageList, which returns them at its
				// ImageSize, here twice the 29x16 used in InitButtons.
				ImageList list = new ImageList();
				list.Images.Add( backButton.Image );
				list.Images.Add( okButton.Image );
				list.ImageSize = new System.Drawing.Size( 29 * 2, 16 * 2 );
				backButton.Image = list.Images[0];
				okButton.Image = list.Images[1];
			}
			#endregion
		}
		#region Controls

		private Label		 themeStaticLabel = null;
		private Label		 themeLabel = null;
		private Panel		 themePanel = null;
		private RadioButton  curThemeButton = null;
		private RadioButton  allThemesButton = null;

		private Label		 exerciseStaticLabel = null;
		private RadioButton		newButton = null;
		private RadioButton		allButton = null;
		private RadioButton		errButton = null;

		private Label	 diffStaticLabel = null;
		private Label		 diffFromLabel = null;
		private Label		 diffToLabel = null;
		private ComboBox	 diffFromCombo = null;
		private ComboBox	 diffToCombo = null;

		private Label		 numberStaticLabel = null;
		private Label		 numberLabel = null;
		private Slider		 numberLevel = null;

		private Button menuButton;
		private ImageButton backButton;
		private ImageButton okButton;

		/// <summary>
		/// Creates each control with fixed coordinates and placeholder texts. CheckScreenResolution
		/// and RotateForm move them, and OnLanguageChanged and LoadData replace the texts.
		/// </summary>
		private void InitControls()
		{
			/////theme group
			themeStaticLabel = new Label();
			themeStaticLabel.Location = new System.Drawing.Point( 2, 2 );
			themeStaticLabel.Size = new System.Drawing.Size( 200, 17 );
			themeStaticLabel.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			themeStaticLabel.ForeColor = System.Drawing.Color.MediumBlue;
			themeStaticLabel.Text = "Theme:";
			AddControl( themeStaticLabel );

			themeLabel = new Label();
			themeLabel.Location = new System.Drawing.Point( 2, 20 );
			themeLabel.Size = new System.Drawing.Size( Manager.Host.Width - 4, 17 );
			themeLabel.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			themeLabel.ForeColor = System.Drawing.Color.Firebrick;
			themeLabel.Text = "1. Annihilation of defence";
			AddControl( themeLabel );

			// The two scope buttons live in their own panel, so they form a mutually exclusive
			// group separate from the three exercise-kind buttons on the form.
			themePanel = new Panel();
			themePanel.Location = new Point( 0, 40 );
			themePanel.Size = new Size( Manager.Host.Width, 43 );
			themePanel.BackColor = Color.Khaki;
			AddControl( themePanel );

			curThemeButton = new RadioButton();
			curThemeButton.Location = new System.Drawing.Point( 2, 2 );
			curThemeButton.Size = new System.Drawing.Size( 200, 17 );
			curThemeButton.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			curThemeButton.ForeColor = System.Drawing.Color.MediumBlue;
			curThemeButton.Text = "Current theme";
			curThemeButton.Click += new EventHandler( themeButton_Click );
			themePanel.Controls.Add( curThemeButton );

			allThemesButton = new RadioButton();
			allThemesButton.Location = new System.Drawing.Point( 2, 20 );
			allThemesButton.Size = new System.Drawing.Size( 200, 17 );
			allThemesButton.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			allThemesButton.ForeColor = System.Drawing.Color.MediumBlue;
			allThemesButton.Text = "All themes";
			allThemesButton.Click += new EventHandler( themeButton_Click );
			themePanel.Controls.Add( allThemesButton );

			/////exercises groupbox
			exerciseStaticLabel = new Label();
			exerciseStaticLabel.Location = new System.Drawing.Point( 2, 82 );
			exerciseStaticLabel.Size = new System.Drawing.Size( 200, 17 );
			exerciseStaticLabel.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			exerciseStaticLabel.ForeColor = System.Drawing.Color.MediumBlue;
			exerciseStaticLabel.Text = "Exercises:";
			AddControl( exerciseStaticLabel );

			newButton = new RadioButton();
			newButton.Location = new System.Drawing.Point( 2, 101 );
			newButton.Size = new System.Drawing.Size( 220, 17 );
			newButton.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			newButton.ForeColor = System.Drawing.Color.MediumBlue;
			newButton.Text = "New exercises (not solved)";
			newButton.Click += new EventHandler( exerciseButton_Click );
			AddControl( newButton );

			allButton = new RadioButton();
			allButton.Location = new System.Drawing.Point( 2, 119 );
			allButton.Size = new System.Drawing.Size( 220, 17 );
			allButton.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			allButton.ForeColor = System.Drawing.Color.MediumBlue;
			allButton.Text = "All exercises";
			allButton.Click += new EventHandler( exerciseButton_Click );
			AddControl( allButton );

			errButton = new RadioButton();
			errButton.Location = new System.Drawing.Point( 2, 137 );
			errButton.Size = new System.Drawing.Size( 220, 17 );
			errButton.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			errButton.ForeColor = System.Drawing.Color.MediumBlue;
			errButton.Text = "Erroneous exercises";
			errButton.Click += new EventHandler( exerciseButton_Click );
			AddControl( errButton );

			/////difficult groupbox
			diffStaticLabel = new Label();
			diffStaticLabel.Location = new System.Drawing.Point( 2, 158 );
			diffStaticLabel.Size = new System.Drawing.Size( 200, 17 );
			diffStaticLabel.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			diffStaticLabel.ForeColor = System.Drawing.Color.MediumBlue;
			diffStaticLabel.Text = "Difficulty:";
			AddControl( diffStaticLabel );

			diffFromLabel = new Label();
			diffFromLabel.Location = new System.Drawing.Point( 2, 178 );
			diffFromLabel.Size = new System.Drawing.Size( 47, 17 );
			diffFromLabel.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			diffFromLabel.ForeColor = System.Drawing.Color.Black;
			diffFromLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			diffFromLabel.Text = "from";
			AddControl( diffFromLabel );

			diffFromCombo = new ComboBox();
			diffFromCombo.Location = new System.Drawing.Point( 52, 178 );
			diffFromCombo.Size = new System.Drawing.Size( 40, 17 );
			diffFromCombo.SelectedIndexChanged += new EventHandler( diffFromCombo_SelectedIndexChanged );
			AddControl( diffFromCombo );

			diffToLabel = new Label();
			diffToLabel.Location = new System.Drawing.Point( 94, 178 );
			diffToLabel.Size = new System.Drawing.Size( 41, 17 );
			diffToLabel.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			diffToLabel.ForeColor = System.Drawing.Color.Black;
			diffToLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			diffToLabel.Text = "to";
			AddControl( diffToLabel );

			diffToCombo = new ComboBox();
			diffToCombo.Location = new System.Drawing.Point( 136, 178 );
			diffToCombo.Size = new System.Drawing.Size( 40, 17 );
			diffToCombo.SelectedIndexChanged += new EventHandler( diffToCombo_SelectedIndexChanged );
			AddControl( diffToCombo );

			/////number level
			numberStaticLabel = new Label();
			numberStaticLabel.Location = new System.Drawing.Point( 2, 198 );
			numberStaticLabel.Size = new System.Drawing.Size( 200, 17 );
			numberStaticLabel.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			numberStaticLabel.ForeColor = System.Drawing.Color.MediumBlue;
			numberStaticLabel.Text = "Number of exercises:";
			AddControl( numberStaticLabel );

			numberLabel = new Label();
			numberLabel.Location = new System.Drawing.Point( 177, 198 );
			numberLabel.Size = new System.Drawing.Size( 57, 17 );
			numberLabel.Font = new Font( "System", 10, System.Drawing.FontStyle.Bold );
			numberLabel.ForeColor = System.Drawing.Color.Black;
			numberLabel.Text = "90";
			numberLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			AddControl( numberLabel );

			numberLevel = new Slider();
			numberLevel.Location = new System.Drawing.Point( -10, 214 );
			numberLevel.Size = new System.Drawing.Size( 
				Manager.Host.Width - 4 + 20 + 9 - 6, 46 );
			numberLevel.BackColor = Color.Khaki;
			numberLevel.TicksPosition = SliderElementsPosition.TopLeft;
			numberLevel.BarWidth = 12;
			numberLevel.Step = 1;
			numberLevel.ValuePosition = SliderElementsPosition.BottomLeft;
			numberLevel.LabelsPosition = SliderElementsPosition.TopLeft;
			numberLevel.ValueChanged += new EventHandler( numberLevel_ValueChanged );
			// SetupNumberLevel replaces these labels once FillForm has run.
			numberLevel.Labels = new String[] { "  0", "250", "500", "750", "1217      " };
			numberLevel.Minimum = 0;
			numberLevel.Maximum = 1217;	// заглушка
			AddControl( numberLevel );
		}
		/// <summary>
		/// Loads the two button images from the MainFormBase resources and sizes them to 29x16
		/// through an ImageList. All three buttons start 49 pixels above the host's bottom edge
		/// until the resolution pass moves them. The menu button uses the manager's shared menu
		/// handler.
		/// </summary>
		private void InitButtons()
		{
			ResourceManager rm = new ResourceManager( typeof( MainFormBase ) );
			ImageList list = new ImageList();
			list.Images.Add( ( Image )rm.GetObject( "resource10" ) );
			list.Images.Add( ( Image )rm.GetObject( "resource17" ) );
			list.ImageSize = new Size( 29, 16 );

			menuButton = new Button();
			menuButton.Location = new Point( 2, 
				Manager.Host.Bottom - 47 - 2 );
			menuButton.Size = new Size( 51, 22 );
			menuButton.Text = "Menu";
			menuButton.Click += new EventHandler( Manager.MenuClickHandler );
			AddControl( menuButton );

			backButton = new ImageButton();
			backButton.Location = new Point( 57, 
				Manager.Host.Bottom - 47 - 2 );
			backButton.Size = new Size( 38, 22 );
			backButton.Image = list.Images[ 0 ];
			backButton.Click += new EventHandler( backButton_Click );
			AddControl( backButton );

			okButton = new ImageButton();
			okButton.Location = new Point( 97,
				Manager.Host.Bottom - 47 - 2 );
			okButton.Size = new Size( 38, 22 );
			okButton.Image = list.Images[ 1 ];
			okButton.Click += new EventHandler( okButton_Click );
			AddControl( okButton );

		}
		#endregion

		#region Event handlers
		private void backButton_Click( object sender, EventArgs e )
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		/// <summary>
		/// Any change of scope or exercise kind recomputes the subset and the slider range.
		/// </summary>
		private void themeButton_Click( object sender, EventArgs e )
		{
			FillForm();
		}
		private void exerciseButton_Click( object sender, EventArgs e )
		{
			FillForm();
		}
		/// <summary>
		/// Keeps the count label in step with the slider and lets the test start only when at least
		/// one exercise is chosen.
		/// </summary>
		private void numberLevel_ValueChanged( object sender, EventArgs e )
		{
			int value = ( int )numberLevel.Value;
			numberLabel.Text = Convert.ToString( value );
			okButton.Enabled = value > 0;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}
		/// <summary>
		/// If From would exceed To, From snaps down to To. That assignment raises this handler
		/// again, which then finds a valid range and calls FillForm once; for example From 50 with
		/// To 30 becomes 30. Nothing happens while either combo has no selection, as during
		/// filling.
		/// </summary>
		private void diffFromCombo_SelectedIndexChanged( object sender, EventArgs e )
		{
			if( diffFromCombo.SelectedItem == null || diffToCombo.SelectedItem == null )
				return;

			short diffFrom = ( short )diffFromCombo.SelectedItem;
			short diffTo = ( short )diffToCombo.SelectedItem;

			if( diffFrom > diffTo )
				diffFromCombo.SelectedItem = diffTo;
			else
				FillForm();
		}
		/// <summary>
		/// Mirrors the From handler: a To below From is raised to From, and the re-entered handler
		/// refreshes the subset.
		/// </summary>
		private void diffToCombo_SelectedIndexChanged( object sender, EventArgs e )
		{
			if( diffFromCombo.SelectedItem == null || diffToCombo.SelectedItem == null )
				return;

			short diffFrom = ( short )diffFromCombo.SelectedItem;
			short diffTo = ( short )diffToCombo.SelectedItem;

			if( diffFrom > diffTo )
				diffToCombo.SelectedItem = diffFrom;
			else
				FillForm();

		}
		#endregion

		#region Properties
		/// <summary>
		/// ThemeName is the label text, so with all themes chosen it is the localized all-themes
		/// caption and not a theme name. Reading this property trims the stored subset through
		/// ExerciseSubset.
		/// </summary>
		public TestInfo TestInfo
		{
			get
			{
				TestInfo ti = new TestInfo();
				ti.ThemeName = themeLabel.Text;
				if( this.newButton.Checked )
					ti.ExercisesType = ExercisesType.New;
				else
				if( this.allButton.Checked )
					ti.ExercisesType = ExercisesType.All;
				else
					ti.ExercisesType = ExercisesType.Erroneous;

				ti.ExerciseSubset = this.ExerciseSubset;
				return ti;
			}
		}

		/// <summary>
		/// Removes random entries until the slider's count remains, so the result is a random
		/// selection that keeps ascending order; 12 matches with a count of 10 lose two entries.
		/// The list is trimmed in place, so later reads return the same indices until FillForm
		/// rebuilds it. A count above the list size removes nothing, and null comes back if no list
		/// was ever built.
		/// </summary>
		private int[] ExerciseSubset
		{
			get
			{
				if( exerciseSubset == null )
					return null;

				int count = ( int )numberLevel.Value;
				for( int n = exerciseSubset.Count, i = 0; i < n - count; i++ )
				{
					int rand = random.Next( 0, exerciseSubset.Count );
					exerciseSubset.RemoveAt( rand );
				}
				return ( int[] )exerciseSubset.ToArray( typeof( int ) );
			}
		}
		#endregion

		#region Data
		/// <summary>
		/// Set by LoadData: the theme's name and the exercise range it covers.
		/// </summary>
		private string			themeName;
		private ThemeTag		themeStats;
		
		private ArrayList		exerciseSubset;

		private AccountManager accountManager;
		private ContentManager contentManager;

		private MenuItem miOk;
		private MenuItem miBack;
		/// <summary>
		/// Selects the course in the content manager and the user's statistics row; set by
		/// LoadData.
		/// </summary>
		private int courseIndex;

		/// <summary>
		/// Shared by all instances to pick which entries to drop.
		/// </summary>
		private static Random random = new Random();
		#endregion
	}
	#endregion
}
