/*
 * Lets the user pick an existing account from a drop-down, or create one through a child
 * NewUserVirtualForm, and then makes the chosen name the active user of the AccountManagerBase.
 * The constructor builds the controls and creates the child form with this form as its parent. It
 * then fills the list, preselecting the current active user, adjusts the layout and records the
 * orientation. When the child closes with OK, OnChildClose adds the typed name if it is new and
 * refills the list with that name selected. Pressing OK here stores the selection as ActiveUser
 * and closes with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// AccountVirtualForm
	/// </summary>
	public class AccountVirtualForm : VirtualForm
	{
		public Image SplashImage 
		{
			// Setter only; the image is also passed to the child form, so both screens show the
			// same splash.
			set 
			{
				splashBox.Image = value;
				newUser.SplashImage = value;
			}
		}

        // учетная запись
		public AccountVirtualForm(VirtualFormManager manager, AccountManagerBase accountManager)
			: base(manager)
		{
			this.accountManager = accountManager;

			InitControls();
			// форма для добавления нового пользователя
			newUser = new NewUserVirtualForm(manager);
			newUser.Parent = this;

			// Must run after InitControls, because userBox is created there; the active user's
			// name is preselected in the freshly filled list.
			FillUserBox(accountManager.ActiveUser);
			CheckScreenResolution();
			SavePortair();
		}

		protected override void OnLanguageChanged()
		{
			// контролы учетной записи => локализация
			base.OnLanguageChanged();
			LocaleManager locale = Manager.LocaleManager;
			newButton.Text = locale["NEW"];
			menuButton.Text = locale["MENU"];
		}

		public override void LoadPortair()
		{
			base.LoadPortair();
			newUser.LoadPortair();
		}

		public override void RotateForm()
		{
			// учетная запись в портретном режиме
			double coeff = 0.7525;
			// Width is divided and height multiplied by the factor, starting from the current
			// size, so 240x294 becomes 318x221 after truncation.
			splashBox.Size = new Size((int)(splashBox.Size.Width/coeff), (int)(splashBox.Size.Height * coeff));
			// The menu button goes to four fifths of the screen height, e.g. y = 192 for a height
			// of 240.
			menuButton.Location = new Point(menuButton.Location.X, ScreenBounds.Height * 4 / 5);

			newUser.RotateForm();
		}

		public override void CheckScreenResolution()
		{
			int h;
			// h is read before the base call: Height in portrait, Width otherwise.
			if(IsPortair) h = ScreenBounds.Height;
			else h = ScreenBounds.Width;

			base.CheckScreenResolution();
			// для дисплея 480х640 перекладываем кнопку меню на высоту 17/20 экрана
			if(Is480x640)
			{
				// For example, h = 640 gives y = 544.
				menuButton.Location = new Point(menuButton.Location.X, h * 17 / 20);
			}
		}

		private void InitControls()
		{
			// создаем контролы
			userBox = new ComboBox();
			newButton = new Button();
			okButton = new Button();
			splashBox = new PictureBox();
			menuButton = new Button();

			// параметры
			userBox.Location = new Point(4, 2);
			userBox.Size = new Size(124, 20);
			userBox.DropDownStyle = ComboBoxStyle.DropDownList;

			okButton.Location = new Point(userBox.Right + 1, 2);
			okButton.Size = new Size(38, 20);
			okButton.Text = "OK";
			okButton.Click += new EventHandler(okButton_Click);

			newButton.Location = new Point(okButton.Right + 1, 2);
			newButton.Size = new Size(70, 20);
			newButton.Text = "New...";
			newButton.Click += new EventHandler(newButton_Click);

			splashBox.Location = new Point(0, 0);
			splashBox.Size = new Size(240, 294);
			splashBox.SizeMode = PictureBoxSizeMode.StretchImage;

			// Placed 47 pixels above the bottom of the host window.
			menuButton.Location = new Point(2, Manager.Host.Bottom - 45 - 2);
			menuButton.Size = new Size(51, 20);
			menuButton.Text = "Menu";
			menuButton.Click += new EventHandler(Manager.MenuClickHandler);
			AddControl(menuButton);

			AddControl(newButton);
			AddControl(okButton);
			AddControl(userBox);
			AddControl(splashBox);
		}

		private void newButton_Click(object sender, EventArgs e)
		{
			newUser.Show();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			string userName = userBox.Text;
			// With DropDownList style, Text is empty until an item is selected, so this catches
			// "nothing chosen".
			if((userName == null) || (userName.Length == 0))
			{
				MessageBox.Show(Manager.LocaleManager["SELECT_USER"]);
				return;
			}
			accountManager.ActiveUser = userName;
			DialogResult = DialogResult.OK;
			Close();
		}

		protected override void OnChildClose(VirtualForm form)
		{
			// A cancelled child changes nothing; the name is read from newUser rather than from
			// the form argument.
			if(form.DialogResult == DialogResult.OK)
			{
				string userName = newUser.Text;
				if(accountManager.UserExists(userName))
				{
					// A duplicate is only reported and is not added again, but FillUserBox below
					// still selects that existing name.
					MessageBox.Show(Manager.LocaleManager["USER"] + " " + userName + " " + Manager.LocaleManager["ALREADY_EXISTS"]);
				}
				else
				{
					accountManager.AddUser(userName);
				}
				FillUserBox(userName);
			}
		}

		// заполняет ComboBox именами
		private void FillUserBox(string nameToSelect)
		{
			// удалить предыдущие записи
			userBox.Items.Clear();

			// заполняем
			string[] names = accountManager.Names;
			foreach(string name in names)
			{
				userBox.Items.Add(name);
			}

			userBox.SelectedItem = nameToSelect;
		}

		#region Контролы формы
		Button menuButton;
		Button newButton;
		Button okButton;
		PictureBox splashBox;
		ComboBox userBox;
		#endregion
	
		#region Внутренние переменные
		/// <summary>
		/// Created once in the constructor and shown again each time New is pressed.
		/// </summary>
		NewUserVirtualForm newUser;
		AccountManagerBase accountManager;
		#endregion
	}
}
