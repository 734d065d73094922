/*
 * Shows the active user's exercise results as a three-level drill-down. The levels are a course
 * list, the themes of that course with at least one exercise whose Score is 0 or more, and those
 * exercises inside the chosen theme. Changing the selection in one combo box runs its handler,
 * which rebuilds the next list and selects its first entry, so the change cascades down; when a
 * list ends up empty, the handler calls the next one directly so everything below is cleared. The
 * themeIndices and exerciseIndices arrays, written by the course and theme handlers, map combo
 * positions back to tree nodes and to exercise slots in the course's statistics row. The combo
 * boxes stay empty until ReloadData is called, and the fixed-pixel layout built in InitControls is
 * adjusted by CheckScreenResolution, RotateForm and LoadPortair.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NineRays.Instrumentation;

namespace Rendario.TrainingApps.Common
{
    public class StatisticsVirtualForm : Utility.VirtualForm
    {
        /// <summary>
        /// The *StaticLabel fields hold localized captions; the matching labels without "Static"
        /// hold the values the selection handlers compute.
        /// </summary>
        private Label themeStaticLabel;
        private ComboBox themeCombo;
        private Label courseStaticLabel;
        private ComboBox courseCombo;
        private Label solvedStaticLabel;
        private Label successStaticLabel;
        private Label solvedLabel;
        private Label successLabel;
        /// <summary>
        /// Both bars show a 0–100 percentage: solvedLevel shows the share of a theme's exercises
        /// that have a result, and successLevel shows the summed Score over the summed Total of
        /// those exercises.
        /// </summary>
        private Level solvedLevel;
        private Level successLevel;
        private Label exerciseStaticLabel;
        private ComboBox exerciseCombo;
        private Label scoreStaticLabel;
        private Label penaltyStaticLabel;
        private Label timeStaticLabel;
        private Label exerciseSuccessStaticLabel;
        private Label scoreLabel;
        private Label penaltyLabel;
        private Label timeLabel;
        private Label exerciseSuccessLabel;
        private Button menuButton;
        private Controls.ImageButton backButton;
        /// <summary>
        /// Replaced with a new item each time GetCustomMenuItems runs.
        /// </summary>
        private MenuItem miBack;

        /// <summary>
        /// Source of ActiveUserStats, which each selection handler reads afresh, so the figures
        /// belong to whichever user is active when the last selection was made.
        /// </summary>
        private AccountManager accountManager;
        /// <summary>
        /// Supplies the course list and each course's theme tree; ReloadData and the course and
        /// theme handlers look courses up by the course combo's index.
        /// </summary>
        private ContentManager contentManager;

        /// <summary>
        /// Создает форму и отображает ее на экране устройства.
        /// </summary>
        /// <param name="manager">Менеджер виртуальных форм.</param>
        /// <param name="contentManager">Менеджер контента.</param>
        public StatisticsVirtualForm(Utility.VirtualFormManager manager, ContentManager contentManager, AccountManager accountManager)
            : base(manager)
        {
            // This English caption stays until OnLanguageChanged runs and sets the localized one.
            Caption = "Statistics";
            this.contentManager = contentManager;
            this.accountManager = accountManager;

            // Order matters: CheckScreenResolution must come after both Init calls, because it
            // resizes the combo boxes and bars created by InitControls and moves the buttons
            // created by InitButtons. SavePortair is called last, once every control exists and
            // has its screen-adjusted size.
            InitControls();
            InitButtons();
            CheckScreenResolution();
            SavePortair();
        }
        
        /// <summary>
        /// Назначает кнопкам оконной формы собственной для данной формы функциональность.
        /// </summary>
        protected override MenuItem[] GetCustomMenuItems()
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();

            // The BACK item is wired to the same handler as backButton, so both close the form.
            miBack = new MenuItem();
            miBack.Click += new System.EventHandler(backButton_Click);
            miBack.Text = Manager.LocaleManager["BACK"];
            list.Add(miBack);

            return (MenuItem[])list.ToArray(typeof(MenuItem));
        }


        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            Utility.LocaleManager lm = Manager.LocaleManager;

            menuButton.Text = lm["MENU"];
            Caption = lm["STATISTICS"];

            // The ':' is appended in code, so the locale entries hold the bare word.
            courseStaticLabel.Text = lm["COURSE"] + ':';
            themeStaticLabel.Text = lm["THEME"] + ':';

            solvedStaticLabel.Text = lm["EXERCISES_SOLVED"] + ':';
            successStaticLabel.Text = lm["SUCCESS"] + ':';

            exerciseStaticLabel.Text = lm["EXERCISE"] + ':';
            scoreStaticLabel.Text = lm["SCORE"] + ':';
            exerciseSuccessStaticLabel.Text = lm["SUCCESS"] + ':';
            penaltyStaticLabel.Text = lm["PENALTY"] + ':';
            timeStaticLabel.Text = lm["TIME"] + ':';

            // The course handler builds the exercise entries and the "from" texts from localized
            // words, so it is rerun to refresh them. The current theme and exercise positions are
            // saved first because the rebuild resets both lists to their first entry.
            int ti = themeCombo.SelectedIndex;
            int ei = exerciseCombo.SelectedIndex;
            courseCombo_SelectedIndexChanged(null, EventArgs.Empty);
            // The theme is restored before the exercise because a changed theme index rebuilds the
            // exercise list and selects its first entry, which would overwrite an exercise index
            // restored earlier.
            themeCombo.SelectedIndex = ti;
            exerciseCombo.SelectedIndex = ei;
        }





        #region Портретная и ландшафтная ориентация

        public override void LoadPortair()
        {
            base.LoadPortair();

            // Restores the bold 10-point font on the four totals labels; RotateForm switches them
            // to regular 8-point.
            solvedLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            successLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            solvedStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            successStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
        }

        /// <summary>
        /// Выполняет цепочку операций, необходимых для переключения горизонтального изображения.
        /// </summary>
        public override void RotateForm()
        {
            // Layout on the host is suspended for the whole rearrangement and resumed at the end,
            // so the many size and position changes are applied together.
            Manager.Host.SuspendLayout();
            // extW is the screen side opposite to the one CheckScreenResolution uses as width
            // (Height when IsPortair, Width otherwise). All horizontal sizes below are fractions
            // of it.
            int extW = IsPortair ? ScreenBounds.Height : ScreenBounds.Width;

            // The buttons sit 2 pixels above four fifths of ScreenBounds.Height; for a height of
            // 240 that gives Y = 190.
            menuButton.Location = new System.Drawing.Point(menuButton.Location.X, ScreenBounds.Height * 4 / 5 - 2);
            backButton.Location = new System.Drawing.Point(backButton.Location.X, menuButton.Location.Y);

            // With extW = 320, courseCombo becomes 320*49/50 = 313 wide and exerciseCombo becomes
            // 320*9/20 = 144 wide.
            courseCombo.Size = new System.Drawing.Size(extW*49/50, courseCombo.Height);
            themeCombo.Size = new System.Drawing.Size(courseCombo.Width, themeCombo.Height);
            exerciseCombo.Size = new System.Drawing.Size(extW * 9 / 20,exerciseCombo.Height);

            // The bars take exerciseCombo's width, so the left column of totals is as wide as the
            // exercise combo on the right.
            solvedLevel.Size = new System.Drawing.Size(exerciseCombo.Width, solvedLevel.Height);
            successLevel.Size = new System.Drawing.Size(solvedLevel.Width, successLevel.Height);

            // themeStaticLabel goes directly under courseCombo, at half its width and at
            // solvedStaticLabel's height.
            themeStaticLabel.Location = new System.Drawing.Point(courseCombo.Location.X, courseCombo.Bottom);
            themeStaticLabel.Size = new System.Drawing.Size(courseCombo.Width/2, solvedStaticLabel.Height);

            themeCombo.Location = new System.Drawing.Point(courseCombo.Location.X, themeStaticLabel.Bottom);

            // The left-column labels are sized before they are stacked, because each Location
            // below reads the Bottom of the control placed just above it.
            solvedStaticLabel.Size = new System.Drawing.Size(solvedLevel.Width, solvedStaticLabel.Height);
            successStaticLabel.Size = new System.Drawing.Size(successLevel.Width, successStaticLabel.Height);

            // The value label's height becomes 8/10 of its current height (for example 17 becomes
            // 13), and successLabel copies the whole size.
            solvedLabel.Size = new System.Drawing.Size(solvedStaticLabel.Width, solvedLabel.Height * 8 / 10);
            successLabel.Size = solvedLabel.Size;


            // The left column is stacked at x = 0 starting at themeCombo.Bottom: the caption,
            // value and bar for solved, then the same three for success.
            solvedStaticLabel.Location = new System.Drawing.Point(0, themeCombo.Bottom);
            solvedLabel.Location = new System.Drawing.Point(solvedStaticLabel.Location.X, solvedStaticLabel.Bottom);
            solvedLevel.Location = new System.Drawing.Point(solvedStaticLabel.Location.X, solvedLabel.Bottom);
            successStaticLabel.Location = new System.Drawing.Point(solvedStaticLabel.Location.X, solvedLevel.Bottom);
            successLabel.Location = new System.Drawing.Point(solvedStaticLabel.Location.X, successStaticLabel.Bottom);
            successLevel.Location = new System.Drawing.Point(solvedStaticLabel.Location.X, successLabel.Bottom);

            // The four totals labels switch to regular 8-point text here; LoadPortair sets them
            // back to bold 10-point.
            solvedStaticLabel.Font = new System.Drawing.Font("System", 8, System.Drawing.FontStyle.Regular);
            successStaticLabel.Font = new System.Drawing.Font("System", 8, System.Drawing.FontStyle.Regular);
            solvedLabel.Font = new System.Drawing.Font("System", 8, System.Drawing.FontStyle.Regular);
            successLabel.Font = new System.Drawing.Font("System", 8, System.Drawing.FontStyle.Regular);


            // The caption width for the per-exercise rows is 2/5 of exerciseCombo's width, for
            // example 144*2/5 = 57.
            scoreStaticLabel.Size = new System.Drawing.Size(exerciseCombo.Width * 2 / 5, scoreStaticLabel.Height);
            exerciseSuccessStaticLabel.Size = new System.Drawing.Size(scoreStaticLabel.Width, exerciseSuccessStaticLabel.Height);
            penaltyStaticLabel.Size = new System.Drawing.Size(scoreStaticLabel.Width, penaltyStaticLabel.Height);
            timeStaticLabel.Size = new System.Drawing.Size(scoreStaticLabel.Width, timeStaticLabel.Height);

            // The right column starts extW/20 to the right of the bars. exerciseCombo is placed
            // exerciseStaticLabel.Height + 4 below solvedStaticLabel's top, and its caption is
            // then moved up by the same amount, so the Exercise caption lines up with the
            // Exercises solved caption.
            exerciseCombo.Location = new System.Drawing.Point(solvedLevel.Right + extW / 20, solvedStaticLabel.Location.Y + exerciseStaticLabel.Height + 4);
            exerciseStaticLabel.Location = new System.Drawing.Point(exerciseCombo.Location.X, exerciseCombo.Top - (exerciseStaticLabel.Height + 4));
            // The four caption rows follow one another with 4-pixel gaps.
            scoreStaticLabel.Location = new System.Drawing.Point(exerciseCombo.Location.X, exerciseCombo.Bottom + 4);
            exerciseSuccessStaticLabel.Location = new System.Drawing.Point(exerciseCombo.Location.X, scoreStaticLabel.Bottom + 4);
            penaltyStaticLabel.Location = new System.Drawing.Point(exerciseCombo.Location.X, exerciseSuccessStaticLabel.Bottom + 4);
            timeStaticLabel.Location = new System.Drawing.Point(exerciseCombo.Location.X, penaltyStaticLabel.Bottom + 4);
            // These two widths change after placement but before the value labels are positioned,
            // so the success and penalty values below follow the new right edges; for example
            // 57*5/4 = 71.
            exerciseSuccessStaticLabel.Width = scoreStaticLabel.Width * 5 / 4;
            penaltyStaticLabel.Width = exerciseStaticLabel.Width + 5;

            // Each value starts extW/50 to the right of its caption's right edge, which is 6
            // pixels for extW = 320.
            scoreLabel.Location = new System.Drawing.Point(scoreStaticLabel.Right + extW / 50, scoreStaticLabel.Location.Y);
            exerciseSuccessLabel.Location = new System.Drawing.Point(exerciseSuccessStaticLabel.Right + extW / 50, exerciseSuccessStaticLabel.Location.Y);
            penaltyLabel.Location = new System.Drawing.Point(penaltyStaticLabel.Right + extW / 50, penaltyStaticLabel.Location.Y);
            timeLabel.Location = new System.Drawing.Point(timeStaticLabel.Right + extW / 50, timeStaticLabel.Location.Y);

            Manager.Host.ResumeLayout();
        }


        /// <summary>
        /// Выполняет цепочку операций, необходимых для изменения размеров формы в случае смены устройства или его ориентации.
        /// </summary>
        public override void CheckScreenResolution()
        {
            base.CheckScreenResolution();
            // width is ScreenBounds.Width when IsPortair and Height otherwise, with height the
            // other side; RotateForm uses the opposite side as its horizontal measure.
            int width = IsPortair ? ScreenBounds.Width : ScreenBounds.Height;
            int height = IsPortair ? ScreenBounds.Height : ScreenBounds.Width;

            // The buttons sit 2 pixels above 17/20 of height; a height of 320 gives Y = 270.
            menuButton.Location = new System.Drawing.Point(menuButton.Location.X, height * 17 / 20 - 2);
            backButton.Location = new System.Drawing.Point(backButton.Location.X, menuButton.Location.Y);

            successLabel.Size = new System.Drawing.Size(width / 2, successLabel.Size.Height);

            courseStaticLabel.Size = new System.Drawing.Size(width / 4, courseStaticLabel.Size.Height);
            themeCombo.Size = new System.Drawing.Size(width / 4, themeCombo.Size.Height);

            // The course combo keeps a 1/50 margin, so a width of 240 gives 235; themeCombo then
            // copies that width.
            courseCombo.Size = new System.Drawing.Size(width * 49 / 50, courseCombo.Size.Height);
            themeCombo.Size = new System.Drawing.Size(courseCombo.Width, themeCombo.Size.Height);
            exerciseCombo.Size = new System.Drawing.Size(width / 2, exerciseCombo.Size.Height);

            // Both bars span the course combo's width from x = 0, in place of the -13 offset and
            // extra width set in InitControls.
            solvedLevel.Size = new System.Drawing.Size(courseCombo.Width, solvedLevel.Size.Height);
            solvedLevel.Location = new System.Drawing.Point(0, solvedLevel.Location.Y);
            successLevel.Size = new System.Drawing.Size(solvedLevel.Width, successLevel.Size.Height);
            successLevel.Location = new System.Drawing.Point(0, successLevel.Location.Y);

            // On a 480x640 screen, the current BarWidth is doubled (12 becomes 24 after
            // InitControls). The back image is also passed through an ImageList at 58x32, twice
            // the 29x16 that InitButtons uses.
            if (Is480x640)
            {
                solvedLevel.BarWidth *= 2;
                successLevel.BarWidth *= 2;
                ImageList list = new System.Windows.Forms.ImageList();
                list.Images.Add(backButton.Image);
                list.ImageSize = new System.Drawing.Size(58, 32);
                backButton.Image = list.Images[0];
            }
        }

        #endregion



        /// <summary>
        /// Создает индикаторы, часть интерфейса формы.
        /// </summary>
        private void InitControls()
        {
            // The positions and sizes here are a fixed baseline that CheckScreenResolution and
            // RotateForm later adjust, and the English captions are replaced in OnLanguageChanged.
            courseStaticLabel = new Label();
            courseStaticLabel.Location = new System.Drawing.Point(2, 2);
            courseStaticLabel.Size = new System.Drawing.Size(200, 17);
            courseStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            courseStaticLabel.ForeColor = System.Drawing.Color.MediumBlue;
            courseStaticLabel.Text = "Course:";
            AddControl(courseStaticLabel);

            // добавление комбо-бокса выбора курса
            courseCombo = new ComboBox();
            courseCombo.Location = new System.Drawing.Point(2, 20);
            // courseCombo spans the host width, minus 2 pixels on each side.
            courseCombo.Size = new System.Drawing.Size(Manager.Host.Width - 4, 20);
            // The handlers are attached at creation, so any later SelectedIndex change runs the
            // cascade.
            courseCombo.SelectedIndexChanged += new EventHandler(courseCombo_SelectedIndexChanged);
            AddControl(courseCombo);

            themeStaticLabel = new Label();
            themeStaticLabel.Location = new System.Drawing.Point(2, 47);
            themeStaticLabel.Size = new System.Drawing.Size(200, 17);
            themeStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            themeStaticLabel.ForeColor = System.Drawing.Color.MediumBlue;
            themeStaticLabel.Text = "Theme:";
            AddControl(themeStaticLabel);

            // добавление комбо-бокса выбора темы
            themeCombo = new ComboBox();
            themeCombo.Location = new System.Drawing.Point(2, 65);
            themeCombo.Size = new System.Drawing.Size(Manager.Host.Width - 4, 20);
            themeCombo.SelectedIndexChanged += new EventHandler(themeCombo_SelectedIndexChanged);
            AddControl(themeCombo);

            solvedStaticLabel = new Label();
            solvedStaticLabel.Location = new System.Drawing.Point(2, 90);
            solvedStaticLabel.Size = new System.Drawing.Size(150, 17);
            solvedStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            solvedStaticLabel.ForeColor = System.Drawing.Color.MediumBlue;
            solvedStaticLabel.Text = "Exercises solved:";
            AddControl(solvedStaticLabel);

            successStaticLabel = new Label();
            successStaticLabel.Location = new System.Drawing.Point(2, 130);
            successStaticLabel.Size = new System.Drawing.Size(80, 17);
            successStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            successStaticLabel.ForeColor = System.Drawing.Color.MediumBlue;
            successStaticLabel.Text = "Success:";
            AddControl(successStaticLabel);

            // Создаем цветовую схему емкости линейных индикаторов
            ColorSection[] inactive = new ColorSection[20];
            ColorSection[] active = new ColorSection[20];
            for (int i = 0; i < 20; i++)
            {
                // Across the 20 sections, the second argument runs 5, 10, … 100, the same 0–100
                // range the handlers write to Value. The inactive grays brighten from 40 to 154
                // per channel and the active greens from 125 to 239. Both bars share these two
                // arrays.
                inactive[i] = new ColorSection(System.Drawing.Color.FromArgb(40 + i * 6, 40 + i * 6, 40 + i * 6), (i + 1) * 5);
                active[i] = new ColorSection(System.Drawing.Color.FromArgb(0, 125 + i * 6, 0), (i + 1) * 5);
            }

            solvedLevel = new Level();
            // The level bars start at -13 and are 29 pixels wider than the host, which puts the
            // control's own side margins off-screen.
            solvedLevel.Location = new System.Drawing.Point(-13, 105);
            solvedLevel.Size = new System.Drawing.Size(Manager.Host.Width - 4 + 20 + 9, 20);
            solvedLevel.BackColor = System.Drawing.Color.Khaki;
            solvedLevel.TicksPosition = SliderElementsPosition.None;
            solvedLevel.BarWidth = 12;
            solvedLevel.ValuePosition = SliderElementsPosition.None;
            solvedLevel.LabelsPosition = SliderElementsPosition.None;
            solvedLevel.IsIndicatorOnly = true;
            solvedLevel.Divisions = 15;
            solvedLevel.Divisions = 20;
            solvedLevel.InactiveColorSection = inactive;
            solvedLevel.ActiveColorSection = active;
            AddControl(solvedLevel);

            solvedLabel = new Label();
            solvedLabel.Location = new System.Drawing.Point(160, 90);
            solvedLabel.Size = new System.Drawing.Size(78, 17);
            solvedLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            solvedLabel.ForeColor = System.Drawing.Color.Black;
            // Replaced by the theme handler with the same "N from M" form, using the localized
            // word.
            solvedLabel.Text = "90 from 150";
            solvedLabel.TextAlign = ContentAlignment.TopRight;
            AddControl(solvedLabel);

            successLevel = new Level();
            successLevel.Location = new System.Drawing.Point(-13, 145);
            successLevel.Size = new System.Drawing.Size(Manager.Host.Width - 4 + 20 + 9, 20);
            successLevel.BackColor = System.Drawing.Color.Khaki;
            successLevel.TicksPosition = SliderElementsPosition.None;
            successLevel.BarWidth = 12;
            successLevel.ValuePosition = SliderElementsPosition.None;
            successLevel.LabelsPosition = SliderElementsPosition.None;
            successLevel.IsIndicatorOnly = true;
            successLevel.Divisions = 20;
            successLevel.InactiveColorSection = inactive;
            successLevel.ActiveColorSection = active;
            AddControl(successLevel);

            successLabel = new Label();
            successLabel.Location = new System.Drawing.Point(100, 130);
            // successLabel runs from x = 100 to 2 pixels short of the host's right edge.
            successLabel.Size = new System.Drawing.Size(Manager.Host.Width - 2 - 100, 20);
            successLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            successLabel.ForeColor = System.Drawing.Color.Black;
            successLabel.Text = "100%";
            successLabel.TextAlign = ContentAlignment.TopRight;
            AddControl(successLabel);


            exerciseStaticLabel = new Label();
            exerciseStaticLabel.Location = new System.Drawing.Point(2, 175);
            exerciseStaticLabel.Size = new System.Drawing.Size(102, 17);
            exerciseStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            // The exercise rows use Firebrick captions, which sets them apart from the MediumBlue
            // totals captions above.
            exerciseStaticLabel.ForeColor = System.Drawing.Color.Firebrick;
            exerciseStaticLabel.Text = "Exercise:";
            AddControl(exerciseStaticLabel);

            // добавление комбо-бокса выбора файла
            exerciseCombo = new ComboBox();
            // exerciseCombo starts at x = 104, right after the 102-pixel caption that begins at x
            // = 2, and ends 2 pixels from the right edge.
            exerciseCombo.Location = new System.Drawing.Point(104, 174);
            exerciseCombo.Size = new System.Drawing.Size(Manager.Host.Width - 2 - 104, 20);
            exerciseCombo.SelectedIndexChanged += new EventHandler(exerciseCombo_SelectedIndexChanged);
            AddControl(exerciseCombo);

            scoreStaticLabel = new Label();
            scoreStaticLabel.Location = new System.Drawing.Point(2, 197);
            scoreStaticLabel.Size = new System.Drawing.Size(102, 17);
            scoreStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            scoreStaticLabel.ForeColor = System.Drawing.Color.Firebrick;
            scoreStaticLabel.Text = "Score:";
            AddControl(scoreStaticLabel);

            exerciseSuccessStaticLabel = new Label();
            exerciseSuccessStaticLabel.Location = new System.Drawing.Point(2, 214);
            exerciseSuccessStaticLabel.Size = new System.Drawing.Size(102, 17);
            exerciseSuccessStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            exerciseSuccessStaticLabel.ForeColor = System.Drawing.Color.Firebrick;
            exerciseSuccessStaticLabel.Text = "Success:";
            AddControl(exerciseSuccessStaticLabel);

            penaltyStaticLabel = new Label();
            penaltyStaticLabel.Location = new System.Drawing.Point(2, 231);
            penaltyStaticLabel.Size = new System.Drawing.Size(102, 17);
            penaltyStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            penaltyStaticLabel.ForeColor = System.Drawing.Color.Firebrick;
            penaltyStaticLabel.Text = "Penalty:";
            AddControl(penaltyStaticLabel);

            timeStaticLabel = new Label();
            timeStaticLabel.Location = new System.Drawing.Point(2, 248);
            timeStaticLabel.Size = new System.Drawing.Size(102, 17);
            timeStaticLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            timeStaticLabel.ForeColor = System.Drawing.Color.Firebrick;
            timeStaticLabel.Text = "Time:";
            AddControl(timeStaticLabel);

            // The value labels start without text; exerciseCombo_SelectedIndexChanged fills or
            // clears them.
            scoreLabel = new Label();
            scoreLabel.Location = new System.Drawing.Point(104, 197);
            scoreLabel.Size = new System.Drawing.Size(100, 17);
            scoreLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            scoreLabel.ForeColor = System.Drawing.Color.Black;
            AddControl(scoreLabel);

            exerciseSuccessLabel = new Label();
            exerciseSuccessLabel.Location = new System.Drawing.Point(104, 214);
            exerciseSuccessLabel.Size = new System.Drawing.Size(102, 17);
            exerciseSuccessLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            exerciseSuccessLabel.ForeColor = System.Drawing.Color.Black;
            AddControl(exerciseSuccessLabel);

            penaltyLabel = new Label();
            penaltyLabel.Location = new System.Drawing.Point(104, 231);
            penaltyLabel.Size = new System.Drawing.Size(100, 17);
            penaltyLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            penaltyLabel.ForeColor = System.Drawing.Color.Black;
            AddControl(penaltyLabel);

            timeLabel = new Label();
            timeLabel.Location = new System.Drawing.Point(104, 248);
            timeLabel.Size = new System.Drawing.Size(100, 17);
            timeLabel.Font = new System.Drawing.Font("System", 10, System.Drawing.FontStyle.Bold);
            timeLabel.ForeColor = System.Drawing.Color.Black;
            AddControl(timeLabel);
        }

        /// <summary>
        /// Создает кнопки, часть интерфейса формы.
        /// </summary>
        private void InitButtons()
        {
            // The back image is loaded under "resource10" from MainFormBase's resources and passed
            // through an ImageList sized 29x16, so it is drawn at that size.
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainFormBase));
            ImageList images = new System.Windows.Forms.ImageList();
            images.Images.Add((System.Drawing.Image)resources.GetObject("resource10"));
            images.ImageSize = new System.Drawing.Size(29, 16);

            menuButton = new Button();
            // Both buttons sit 47 pixels above the host's bottom; backButton at x = 57 starts 4
            // pixels past menuButton's right edge (2 + 51).
            menuButton.Location = new System.Drawing.Point(2, Manager.Host.Bottom - 47);
            menuButton.Size = new System.Drawing.Size(51, 22);
            menuButton.Text = "Menu";
            // The menu is opened through the manager's shared handler, not one defined in this
            // form.
            menuButton.Click += Manager.MenuClickHandler;
            AddControl(menuButton);

            backButton = new Controls.ImageButton();
            backButton.Location = new System.Drawing.Point(57, Manager.Host.Bottom - 47);
            backButton.Size = new System.Drawing.Size(38, 22);
            backButton.Image = images.Images[0];
            backButton.Click += backButton_Click;
            AddControl(backButton);
        }


        /// <summary>
        /// Выполняется при нажатии на кнопку "back".
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Перезагружает информационные данные.
        /// </summary>
        public void ReloadData()
        {
            // заполняем комбик-бокс выбора курса
            courseCombo.Items.Clear();
            // Combo positions match the content manager's course indices, which is why the
            // handlers pass courseCombo.SelectedIndex straight to GetCourse and to Statistics.
            for (int i = 0; i < contentManager.CourseCount; i++)
            {
                Course course = contentManager.GetCourse(i);
                courseCombo.Items.Add(course.Name);
            }
            // Selecting the active course starts the cascade that fills the theme and exercise
            // lists.
            courseCombo.SelectedIndex = contentManager.ActiveCourseIndex;
        }

        /// <summary>
        /// Выполняется при изменении выбора в комбик-боксе выбора курса.
        /// </summary>
        private void courseCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            int courseIndex = courseCombo.SelectedIndex;
            // No course is selected, so the theme list and totals are cleared, and the theme
            // handler clears the exercise list and details.
            if (courseIndex == -1)
            {
                // значение не выбрано
                themeCombo.Items.Clear();
                solvedLabel.Text = null;
                successLabel.Text = null;
                solvedLevel.Value = 0;
                successLevel.Value = 0;
                themeCombo_SelectedIndexChanged(null, EventArgs.Empty);
            }
            else
            {
                // обновляем комбик-бокс выбора тем
                themeCombo.Items.Clear();
                // Only root children whose Tag is a ThemeTag count as themes. Each theme covers
                // the exercise slots from FirstExercise to FirstExercise + TotalExercises - 1 in
                // the course's statistics row.
                Course course = contentManager.GetCourse(courseIndex);
                TreeNode root = course.Root;
                UserStatistics stats = accountManager.ActiveUserStats;
                System.Collections.ArrayList themeNodeIndices = new System.Collections.ArrayList();
                // A theme is listed only if at least one of its exercises has Score >= 0. For
                // example, root nodes [0: no ThemeTag, 1: a theme with a result, 2: a theme
                // without one] give a one-entry themeCombo showing node 1's text, and themeIndices
                // = [1].
                for (int i = 0; i < root.Nodes.Count; i++)
                {
                    ThemeTag tag = root.Nodes[i].Tag as ThemeTag;
                    if (tag != null)
                    {
                        bool found = false;
                        for (int j = 0; j < tag.TotalExercises; j++)
                        {
                            if (stats.Statistics[courseIndex][tag.FirstExercise + j].Score >= 0)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            themeNodeIndices.Add(i);
                            themeCombo.Items.Add(root.Nodes[i].Text);
                        }
                    }
                }
                // themeIndices must be stored before SelectedIndex is set, because that selection
                // runs the theme handler, which reads it.
                themeIndices = (int[])themeNodeIndices.ToArray(typeof(int));
                if (themeCombo.Items.Count > 0)
                {
                    themeCombo.SelectedIndex = 0;
                }
                else
                {
                    // With no themes, the theme handler is called directly so the totals and the
                    // exercise list below are cleared.
                    themeCombo.SelectedIndex = -1;
                    themeCombo_SelectedIndexChanged(null, EventArgs.Empty);
                }
            }
        }



        /// <summary>
        /// Maps each exercise combo position to its exercise slot in the course's statistics row;
        /// the theme handler writes it and the exercise handler reads it.
        /// </summary>
        private int[] exerciseIndices;
        /// <summary>
        /// Maps each theme combo position to the index of its node under course.Root; the course
        /// handler writes it.
        /// </summary>
        private int[] themeIndices;

        /// <summary>
        /// Выполняется при изменении выбора в комбик-боксе выбора темы.
        /// </summary>
        private void themeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            Utility.LocaleManager lm = Manager.LocaleManager;
            // The localized words are read on every run, so rerunning the cascade after a language
            // change refreshes the item and label texts.
            string from = lm["FROM"];
            string exerciseLbl = lm["EXERCISE"];

            int courseIndex = courseCombo.SelectedIndex;
            int themeIndex = themeCombo.SelectedIndex;
            if (courseIndex == -1 || themeIndex == -1)
            {
                // значение не выбрано
                solvedLabel.Text = null;
                successLabel.Text = null;
                solvedLevel.Value = 0;
                successLevel.Value = 0;
                exerciseCombo.Items.Clear();
                exerciseCombo.SelectedIndex = -1;
                exerciseCombo_SelectedIndexChanged(null, EventArgs.Empty);
            }
            else
            {
                // Turns the combo position into the root node index of the theme.
                themeIndex = themeIndices[themeIndex];
                Course course = contentManager.GetCourse(courseIndex);
                ThemeTag tag = course.Root.Nodes[themeIndex].Tag as ThemeTag;
                UserStatistics stats = accountManager.ActiveUserStats;

                // всего решено упражнений
                int totalScore = 0;
                int maxScore = 0;
                // всего упражнений решено
                int solvedExercises = 0;
                // индексы решенных упражнений
                System.Collections.ArrayList solvedList = new System.Collections.ArrayList();

                exerciseCombo.Items.Clear();
                // Only exercises with Score >= 0 count as solved. Their Score and Total are
                // summed, and each one is listed with a 1-based number: FirstExercise 20 and i = 0
                // give the entry "Exercise 21", while exerciseIndices stores 20.
                for (int i = 0; i < tag.TotalExercises; i++)
                {
                    ExerciseStatus status = stats.Statistics[courseIndex][tag.FirstExercise + i];
                    if (status.Score >= 0)
                    {
                        solvedExercises++;
                        totalScore += status.Score;
                        maxScore += status.Total;

                        solvedList.Add(tag.FirstExercise + i);
                        exerciseCombo.Items.Add(" " + exerciseLbl + " " + (tag.FirstExercise + 1 + i));
                    }
                }

                exerciseIndices = (int[])solvedList.ToArray(typeof(int));

                // For a theme of 10 exercises with three results, 7/9, 5/10 and 9/11,
                // exercisePercent is 30 and allPercent is 100*21/30 = 70. Both values are
                // truncated to int, and only a negative allPercent is raised to 0.
                int exercisePercent = (int)(100.0 * solvedExercises / tag.TotalExercises);
                int allPercent = (int)(100.0 * totalScore / maxScore);
                if (allPercent < 0)
                {
                    allPercent = 0;
                }
                solvedLabel.Text = solvedExercises + " " + from + " " + tag.TotalExercises;
                successLabel.Text = allPercent + "%";
                solvedLevel.Value = exercisePercent;
                successLevel.Value = allPercent;

                // exerciseIndices is already stored above, because selecting an entry runs the
                // exercise handler, which reads it.
                if (exerciseCombo.Items.Count > 0)
                {
                    exerciseCombo.SelectedIndex = 0;
                }
                else
                {
                    exerciseCombo.SelectedIndex = -1;
                    exerciseCombo_SelectedIndexChanged(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Выполняется при изменении выбора в комбик-боксе выбора упражнения.
        /// </summary>
        private void exerciseCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            Utility.LocaleManager lm = Manager.LocaleManager;
            string from = lm["FROM"];
            string notSolved = lm["NOT_SOLVED"];

            // The guard covers both no selection and any position outside exerciseIndices; in
            // those cases the four value labels are emptied.
            int exerciseIndex = exerciseCombo.SelectedIndex;
            if (exerciseIndex == -1 || exerciseIndex < 0 || exerciseIndex >= exerciseIndices.Length)
            {
                // значение не выбрано
                scoreLabel.Text = null;
                exerciseSuccessLabel.Text = null;
                penaltyLabel.Text = null;
                timeLabel.Text = null;
            }
            else
            {
                // Turns the position into the course's exercise slot; the course comes from the
                // current courseCombo selection.
                exerciseIndex = exerciseIndices[exerciseIndex];
                UserStatistics stats = accountManager.ActiveUserStats;
                int course = courseCombo.SelectedIndex;
                ExerciseStatus status = stats.Statistics[course][exerciseIndex];
                if (status.Score >= 0)
                {
                    // This is the per-exercise success rate. For example, Score 7 with Total 9
                    // gives (int)77.7, which is 77%. Time is in seconds.
                    int exerciseScore = (int)(100.0 * status.Score / status.Total);
                    scoreLabel.Text = status.Score + " " + from + " " + status.Total;
                    exerciseSuccessLabel.Text = exerciseScore + "%";
                    penaltyLabel.Text = status.Penalty.ToString();
                    timeLabel.Text = Utility.Utils.SecondsToString(status.Time);
                }
                else
                {
                    // A negative Score shows the localized NOT_SOLVED text in all four labels.
                    scoreLabel.Text = notSolved;
                    exerciseSuccessLabel.Text = notSolved;
                    penaltyLabel.Text = notSolved;
                    timeLabel.Text = notSolved;
                }
            }
        }
    }
}
