/*
 * Child form in which a new user name is typed; after it closes with OK, the parent reads the name
 * through the Text property. OnShow puts an empty MainMenu on the host window, clears the text box
 * and focuses it, and OnClose sets the host menu to null again. OK keeps the form open with a
 * message while the name is null or empty, and Cancel closes with DialogResult.Cancel. The layout
 * handling follows the account form: on 480x640 the menu button moves to 17/20 of the screen
 * height, and rotation reshapes the splash.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Rendario.Controls;
using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// NewUserVirtualForm
	/// </summary>
	public class NewUserVirtualForm : VirtualForm
	{
		public Image SplashImage 
		{
			set 
			{
				splashBox.Image = value;
			}
		}

		public NewUserVirtualForm(VirtualFormManager manager)
			: base(manager)
		{
			// This default caption is replaced by the localized NEW_USER text in
			// OnLanguageChanged.
			Caption = "New user";
			InitControls();
			CheckScreenResolution();
			SavePortair();
		}

		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged();
			LocaleManager loc = Manager.LocaleManager;
			Caption = loc["NEW_USER"];
			cancelButton.Text = loc["CANCEL"];
			// локализация старой кнопки "Меню"
			menuButton.Text = loc["MENU"];
		}

		public override void CheckScreenResolution()
		{
			int h;
			// Height in portrait, Width otherwise, read before the base call.
			if(IsPortair) h = ScreenBounds.Height;
			else h = ScreenBounds.Width;

			base.CheckScreenResolution();
			// для дисплея 480х640 перекладываем кнопку меню на высоту 17/20 экрана
			if(Is480x640)
			{
				// For example, h = 640 places the button at y = 544.
				menuButton.Location = new Point(menuButton.Location.X, h * 17 / 20);
			}
		}

		public override void RotateForm()
		{
			double coeff = 0.7525;
			// Scales from the current size: 240x294 becomes 318x221, and the menu button then sits
			// 15 pixels above the splash bottom, at 221 - 20 - 15 = 186.
			splashBox.Size = new Size((int)(splashBox.Size.Width/coeff), (int)(splashBox.Size.Height * coeff));
			menuButton.Location = new Point(menuButton.Location.X, splashBox.Height - menuButton.Height - 15);
		}

		private void InitControls()
		{
			userBox = new TextBox();
			okButton = new Button();
			cancelButton = new Button();
			splashBox = new PictureBox();
			menuButton = new Button();

			// параметры
			userBox.Location = new Point(4, 2);
			userBox.Size = new Size(124, 20);
			userBox.GotFocus += new EventHandler(userBox_GotFocus);
			userBox.LostFocus += new EventHandler(userBox_LostFocus);

			okButton.Location = new Point(userBox.Right + 1, 2);
			okButton.Size = new Size(38, 20);
			okButton.Text = "OK";
			okButton.Click += new EventHandler(okButton_Click);

			cancelButton.Location = new Point(okButton.Right + 1, 2);
			cancelButton.Size = new Size(70, 20);
			cancelButton.Text = "Cancel";
			cancelButton.Click += new EventHandler(cancelButton_Click);

			splashBox.Location = new Point(0, 0);
			splashBox.Size = new Size(240, 294);
			splashBox.SizeMode = PictureBoxSizeMode.StretchImage;

			menuButton.Location = new Point(2, Manager.Host.Bottom - 45 - 2);
			menuButton.Size = new Size(51, 20);
			menuButton.Text = "Menu";
			menuButton.Click += new EventHandler(Manager.MenuClickHandler);
			AddControl(menuButton);

			AddControl(userBox);
			AddControl(okButton);
			AddControl(cancelButton);
			AddControl(splashBox);
		}

		protected override void OnShow()
		{
			base.OnShow();
			// убираем старое меню
			Manager.Host.Menu = new MainMenu();
			// Clears any name left from an earlier showing, so Text returns only what was typed
			// this time.
			userBox.Text = null;
			userBox.Focus();
		}

		protected override void OnClose()
		{
			// переустанавливаем старое меню
			Manager.Host.Menu = null;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			string userName = userBox.Text;
			// Both checks show the same message and refocus the box; a name made only of spaces
			// passes them.
			if(userName == null)
			{
				MessageBox.Show(Manager.LocaleManager["INVALID_USER"]);
				userBox.Focus();
				return;
			}

			// пустая строка недопустима
			if(userName.Length == 0)
			{
				MessageBox.Show(Manager.LocaleManager["INVALID_USER"]);
				userBox.Focus();
				return;
			}

			// The parent's OnChildClose reacts only to OK, so only this path adds a user.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Read by AccountVirtualForm.OnChildClose after the form closes; it returns the box
		/// content.
		/// </summary>
		public string Text
		{
			get
			{
				return userBox.Text;
			}
		}

		private void userBox_GotFocus(object sender, System.EventArgs e)
		{
		}

		private void userBox_LostFocus(object sender, System.EventArgs e)
		{
		}

		#region Контролы формы
		TextBox userBox;
		Button okButton;
		Button cancelButton;
		PictureBox splashBox;
		Button menuButton;
		#endregion
	}
}
