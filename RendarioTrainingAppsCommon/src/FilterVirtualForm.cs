/*
 * Edits an exercise filter: a checkbox turns it on, radio buttons pick new, all or erroneous
 * exercises, and two combos bound a difficulty range taken from the courses of the ContentManager.
 * The FilterInfo property turns the current control state into a FilterInfo, or returns null when
 * the checkbox is off. Each OnShow snapshots the controls. Back restores that snapshot and closes
 * with Cancel, while OK closes with OK and keeps the edits. The two combo handlers keep "from" no
 * greater than "to", and CheckScreenResolution and RotateForm move the bottom buttons and enlarge
 * controls on a 480x640 display.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

using Rendario.Utility;
using Rendario.Controls;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Форма настройки фильтра.
	/// </summary>
	public class FilterVirtualForm : VirtualForm
	{
		public FilterInfo FilterInfo
		{
			get
			{
				// Null means "no filter", so callers must handle a null result as well as a
				// populated one.
				if(!useFilterBox.Checked) return null;

				FilterInfo info = new FilterInfo();
				// If neither New nor All is checked, the type falls through to Erroneous.
				if(newButton.Checked) info.ExercisesType = ExercisesType.New;
                else if(allButton.Checked) info.ExercisesType = ExercisesType.All;
                else info.ExercisesType = ExercisesType.Erroneous;
				// Items are boxed shorts added by FillComboBoxes, so the unboxing casts need both
				// combos to have a selection.
				info.MinDifficulty = (short)diffFromCombo.SelectedItem;
				info.MaxDifficulty = (short)diffToCombo.SelectedItem;
				return info;
			}
		}

		public FilterVirtualForm(VirtualFormManager manager, ContentManager contentManager)
        : base(manager)
		{
			// текущие установки формы
			Caption = "Filter";

			// сохраняем данные для восстановления
			this.contentManager = contentManager;

			// InitControls creates the combos that FillComboBoxes fills, and InitButtons creates
			// the buttons that CheckScreenResolution moves, so both must run first.
			InitControls();
			InitButtons();

			// инициализация текста и устанавливка использования фильтра
			useFilterBox.Checked = false;
			// The default state is filter off with "All" preselected, and that becomes the first
			// snapshot taken in OnShow.
			allButton.Checked = true;

			// инициализация ComboBox
			FillComboBoxes();

			// управление контролами
			EnableControls();

			// перекладываем графические элементы
			CheckScreenResolution();

			// сохраняем текущую ориентацию
			SavePortair();
		}

		private void FillComboBoxes()
		{
			// ищем min и max
			short min = Int16.MaxValue;
			short max = Int16.MinValue;
			for(int i = 0; i < contentManager.CourseCount; ++i)
			{
				short mincourse = contentManager.GetCourse(i).MinDifficulty;
				short maxcourse = contentManager.GetCourse(i).MaxDifficulty;
				if(mincourse < min) min = mincourse;
				if(maxcourse > max) max = maxcourse;
			}

			// удаляем предыдущие записи
			diffFromCombo.Items.Clear();
			diffToCombo.Items.Clear();

			// заполняем комбо
			for(short diff = min; diff <= max; diff += 10)
			{
				diffFromCombo.Items.Add(diff);
				diffToCombo.Items.Add(diff);
			}
			// The defaults span the whole range: the first item in "from" and the last in "to".
			diffFromCombo.SelectedIndex = 0;
			diffToCombo.SelectedIndex = diffToCombo.Items.Count - 1;
		}

		protected override MenuItem[] GetCustomMenuItems()
		{
			// контекстное меню
			System.Collections.ArrayList a = new System.Collections.ArrayList();
			// New menu items are built on every call and wired to the same handlers as the image
			// buttons.
			this.miOk = new System.Windows.Forms.MenuItem();
			this.miBack = new System.Windows.Forms.MenuItem();
			this.miOk.Click += new System.EventHandler(this.okButton_Click);
			this.miBack.Click += new System.EventHandler(this.backButton_Click);

			miOk.Text = Manager.LocaleManager["OK"];
			miBack.Text = Manager.LocaleManager["BACK"];

			a.Add(this.miOk);
			a.Add(this.miBack);
			return (MenuItem[])a.ToArray(typeof(MenuItem));
		}

		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged();

			LocaleManager locale = Manager.LocaleManager;
			// ввод ссылок на текст из менеджера локализации
			Caption = locale["FILTER"];
			menuButton.Text = locale["MENU"];
			useFilterBox.Text = locale["USE_FILTER"];
			exerciseStaticLabel.Text = locale["EXERCISES"] + ':';
			newButton.Text = locale["NEW_EXERCISES"];
			allButton.Text = locale["ALL_EXERCISES"];
			errButton.Text = locale["ERRONEOUS_EXERCISES"];
			diffStaticLabel.Text = locale["DIFFICULTY"] + ':';
			diffFromLabel.Text = locale["FROM2"];
			diffToLabel.Text = locale["TO"];
            okButton.Text = locale["APPLY"];
		}

		public override void RotateForm()
		{
			// In rotation, all three buttons share one row at four fifths of the height minus 2,
			// e.g. 190 for a height of 240.
			menuButton.Location = new Point(menuButton.Location.X, ScreenBounds.Height * 4 / 5 - 2);
			backButton.Location = new Point(backButton.Location.X, menuButton.Location.Y);
			okButton.Location = new Point(okButton.Location.X, menuButton.Location.Y);
		}

		public override void CheckScreenResolution()
		{
			base.CheckScreenResolution();

			// For the 17/20 placement below: Height in portrait, Width otherwise.
			int h = IsPortair ? ScreenBounds.Height : ScreenBounds.Width;

			// для дисплея 480х640 перекладываем элементы и
			// меняем картинки у кнопок
			if(Is480x640)
			{
				Control c = null;
				// перекладываем элементы панели
				for(int i = 0; i < exercisePanel.Controls.Count; i++)
				{
					c = exercisePanel.Controls[i];
					// Each radio button's position and size are doubled, e.g. allButton moves from
					// (2,20) 220x17 to (4,40) 440x34; the panel's own size is not changed here.
					c.Location = new Point(c.Location.X * 2, c.Location.Y * 2);
					c.Size = new Size(c.Size.Width * 2, c.Size.Height * 2);
				}

				ImageList images = new ImageList();
				images.Images.Add(backButton.Image);
				images.Images.Add(okButton.Image);
				// The images are read back from a list whose ImageSize is 58x32, twice the 29x16
				// set in InitButtons.
				images.ImageSize = new System.Drawing.Size(58, 32);
				backButton.Image = images.Images[0];
				okButton.Image = images.Images[1];
			}

			// кнопки Menu, Ok и Back располагаются на высоте 17/20 экрана
			menuButton.Location = new Point(menuButton.Location.X, h * 17 / 20 - 2);
			backButton.Location = new Point(backButton.Location.X, menuButton.Location.Y);
			okButton.Location = new Point(okButton.Location.X, menuButton.Location.Y);
		}

		private void InitControls()
		{
			// контролы => полоса прокрутки
			useFilterBox = new CheckBox();
			useFilterBox.Location = new Point(2, 5);
            useFilterBox.Size = new Size(230, 20);
			useFilterBox.Text = "Use exercise filter";
			useFilterBox.Font = new Font("System", 10f, FontStyle.Bold);
			useFilterBox.CheckStateChanged += new EventHandler(useFilterBox_CheckStateChanged);

			exerciseStaticLabel = new Label();
			exerciseStaticLabel.Location = new Point(2, 35);
            exerciseStaticLabel.Size = new Size(200, 17);
			exerciseStaticLabel.Font = new Font("System", 10f, FontStyle.Bold);
			exerciseStaticLabel.ForeColor = Color.MediumBlue;
			exerciseStaticLabel.Text = "Exercises:";

			exercisePanel = new Panel();
			exercisePanel.Location = new Point(0, 52);
            exercisePanel.Size = new Size(240, 58);
			exercisePanel.BackColor = Color.Khaki;

			newButton = new RadioButton();
			newButton.Location = new Point(2, 2);
			newButton.Size = new Size(220, 17);
			newButton.Font = new Font("System", 10f, FontStyle.Bold);
			newButton.ForeColor = Color.MediumBlue;
			newButton.Text = "New exercises (not solved)";
			// All three radio buttons sit in the same panel, so WinForms makes them one mutually
			// exclusive group.
			exercisePanel.Controls.Add(newButton);

			allButton = new RadioButton();
			allButton.Location = new Point(2, 20);
			allButton.Size = new Size(220, 17);
			allButton.Font = new Font("System", 10f, FontStyle.Bold);
			allButton.ForeColor = Color.MediumBlue;
			allButton.Text = "All exercises";
			exercisePanel.Controls.Add(allButton);

			errButton = new RadioButton();
			errButton.Location = new Point(2, 38);
			errButton.Size = new Size(220, 17);
			errButton.Font = new Font("System", 10f, FontStyle.Bold);
			errButton.ForeColor = Color.MediumBlue;
			errButton.Text = "Erroneous exercises";
			exercisePanel.Controls.Add(errButton);

			diffStaticLabel = new Label();
			diffStaticLabel.Location = new Point(2, 114);
            diffStaticLabel.Size = new Size(200, 17);
			diffStaticLabel.Font = new Font("System", 10f, FontStyle.Bold);
			diffStaticLabel.ForeColor = Color.MediumBlue;
			diffStaticLabel.Text = "Difficulty:";

			diffFromLabel = new Label();
			diffFromLabel.Location = new Point(2, 134);
			diffFromLabel.Size = new Size(47, 17);
			diffFromLabel.Font = new Font("System", 10f, FontStyle.Bold);
			diffFromLabel.ForeColor = Color.Black;
			diffFromLabel.TextAlign = ContentAlignment.TopRight;
			diffFromLabel.Text = "from";

			diffFromCombo = new ComboBox();
			diffFromCombo.Location = new Point(52, 133);
			diffFromCombo.Size = new Size(40, 17);
			diffFromCombo.SelectedIndexChanged += new EventHandler(diffFromCombo_SelectedIndexChanged);

			diffToLabel = new Label();
			diffToLabel.Location = new Point(94, 134);
			diffToLabel.Size = new Size(41, 17);
			diffToLabel.Font = new Font("System", 10f, FontStyle.Bold);
			diffToLabel.ForeColor = Color.Black;
			diffToLabel.TextAlign = ContentAlignment.TopRight;
			diffToLabel.Text = "to";

			diffToCombo = new ComboBox();
			diffToCombo.Location = new Point(136, 133);
			diffToCombo.Size = new Size(40, 17);
			diffToCombo.SelectedIndexChanged += new EventHandler(diffToCombo_SelectedIndexChanged);

			// добавление контролов на форму => в полосу прокрутки
			AddControl(useFilterBox);
            AddControl(exerciseStaticLabel);
			AddControl(exercisePanel);
            AddControl(diffStaticLabel);
            AddControl(diffFromLabel);
            AddControl(diffFromCombo);
            AddControl(diffToLabel);
            AddControl(diffToCombo);
		}

		private void InitButtons()
		{
			// иконки
			ResourceManager rm = new ResourceManager(typeof(MainFormBase));
			ImageList images = new ImageList();
			images.Images.Add((Image)rm.GetObject("resource10"));
			images.Images.Add((Image)rm.GetObject("resource17"));
			images.ImageSize = new System.Drawing.Size(29, 16);

			// создание кнопок
            menuButton = new Button();
            // The initial row is 47 pixels above the host bottom; CheckScreenResolution in the
            // constructor moves it afterwards.
            menuButton.Location = new Point(2, Manager.Host.Bottom - 45 - 2);
            menuButton.Size = new Size(51, 22);
            menuButton.Text = "Menu";
            menuButton.Click += new EventHandler(Manager.MenuClickHandler);
            AddControl(menuButton);

            backButton = new ImageButton();
            backButton.Location = new Point(57, Manager.Host.Bottom - 45 - 2);
            backButton.Size = new Size(38, 22);
			backButton.Image = images.Images[0];
            backButton.Click += new EventHandler(backButton_Click);
            AddControl(backButton);

            okButton = new ImageButton();
            okButton.Location = new Point(97, Manager.Host.Bottom - 45 - 2);
            okButton.Size = new Size(38, 22);
			okButton.Image = images.Images[1];
            okButton.Click += new EventHandler(okButton_Click);
            AddControl(okButton);
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			// Restoring before Close means a FilterInfo read after Back reflects the state at the
			// moment the form was shown.
			RestoreSettings();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// No restore here, so the current edits become the values FilterInfo returns.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void diffFromCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Guards the moments inside FillComboBoxes when one combo has no selection yet, e.g.
			// when "from" gets index 0 before "to" is set.
			if(diffFromCombo.SelectedItem == null || diffToCombo.SelectedItem == null) return;
			short diffFrom = (short)diffFromCombo.SelectedItem;
			short diffTo = (short)diffToCombo.SelectedItem;
			// If "to" is 30 and the user picks 40 in "from", "from" is pulled back to 30; the
			// re-entrant event then sees them equal and stops.
			if(diffFrom > diffTo)
				diffFromCombo.SelectedItem = diffTo;
		}

		private void diffToCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(diffFromCombo.SelectedItem == null || diffToCombo.SelectedItem == null) return;
			short diffFrom = (short)diffFromCombo.SelectedItem;
			short diffTo = (short)diffToCombo.SelectedItem;
			// Mirror of the "from" handler: a "to" below "from" is raised to the "from" value.
			if(diffFrom > diffTo)
				diffToCombo.SelectedItem = diffFrom;
		}

		private void useFilterBox_CheckStateChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		private void EnableControls()
		{
			// Every filter control follows the checkbox, so the type and range can't be edited
			// while the filter is off.
			newButton.Enabled = useFilterBox.Checked;
			allButton.Enabled = useFilterBox.Checked;
			errButton.Enabled = useFilterBox.Checked;
			diffFromCombo.Enabled = useFilterBox.Checked;
			diffToCombo.Enabled = useFilterBox.Checked;
		}

		private void SaveSettings()
		{
			// The snapshot is taken on each OnShow; Back reverts only the changes made during that
			// showing.
			saveUseFilters = useFilterBox.Checked;
			if(newButton.Checked) saveExercisesType = ExercisesType.New;
            else if(allButton.Checked) saveExercisesType = ExercisesType.All;
            else saveExercisesType = ExercisesType.Erroneous;
			saveMinDiff = (short)diffFromCombo.SelectedItem;
			saveMaxDiff = (short)diffToCombo.SelectedItem;
		}

		private void RestoreSettings()
		{
			useFilterBox.Checked = saveUseFilters;
			newButton.Checked = saveExercisesType == ExercisesType.New;
			allButton.Checked = saveExercisesType == ExercisesType.All;
			errButton.Checked = saveExercisesType == ExercisesType.Erroneous;
			// "to" is first moved to its last item so that restoring "from" is not clamped by the
			// old "to". For example, with "to" at 20 and a saved range of 40-50, setting "from" to
			// 40 would otherwise be pulled down to 20.
			diffToCombo.SelectedIndex = diffToCombo.Items.Count - 1;
			diffFromCombo.SelectedItem = saveMinDiff;
			diffToCombo.SelectedItem = saveMaxDiff;
		}

		#region Контролы формы
		// флажок использования фильтра
		CheckBox useFilterBox;
		Label exerciseStaticLabel;
		Panel exercisePanel;
		RadioButton newButton;
		RadioButton allButton;
		RadioButton errButton;
		Label diffStaticLabel;
		Label diffFromLabel;
		Label diffToLabel;
		ComboBox diffFromCombo;
		ComboBox diffToCombo;
		MenuItem miOk;
		MenuItem miBack;

		// кнопки
		Button menuButton;
		ImageButton backButton;
		ImageButton okButton;
		#endregion

		#region Внутренние переменные 
		/// <summary>
		/// Used only by FillComboBoxes to scan every course for the difficulty bounds.
		/// </summary>
		ContentManager contentManager;
		// для рестора установок
		bool saveUseFilters;
		ExercisesType saveExercisesType;
		short saveMinDiff;
		short saveMaxDiff;
		#endregion

		protected override void OnShow()
		{
			base.OnShow ();
			// Runs after the base OnShow, so the snapshot holds the controls as the user first
			// sees them.
			SaveSettings();
		}
	}
}
