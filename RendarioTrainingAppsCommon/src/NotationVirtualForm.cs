/*
 * A VirtualForm page showing a Notation control under a red exercise header, with Menu and Back
 * buttons; Back, from the button or the menu, closes the page. Sizes double on 480x640 screens,
 * and the constructor and RotateForm place the buttons from the screen height and size the
 * notation to end 4 pixels above them. RotateForm asks the TaskManager whether an exercise is
 * active, and that flag makes both RotateForm and LoadPortair reset the notation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Collections;

using Rendario.Utility;
using Rendario.Controls;

namespace Rendario.TrainingApps.Common
{
	public class NotationVirtualForm :VirtualForm
	{
		Notation notation;
		Label headerLabel;
		MenuItem miBack;
		Button menuButton;
		ImageButton backButton;
		
		int exerciseNumber;
		TaskManager taskManager;
		bool haveTask;

		/// <summary>
		/// Also rewrites the header, e.g. 7 gives the localized EXERCISE text plus " 7";
		/// OnLanguageChanged reassigns it to refresh the wording.
		/// </summary>
		public int ExerciseNumber
		{
			set
			{
				exerciseNumber = value;
				headerLabel.Text = Manager.LocaleManager ["EXERCISE"] + ' ' + 
					exerciseNumber.ToString ();
			}
		}

		public Notation Notation
		{
			get
			{
				return notation;
			}
		}

		public TaskManager TaskManager
		{
			set
			{
				taskManager = value;
			}
		}

		public NotationVirtualForm (VirtualFormManager manager) : base (manager)
		{
			Caption = "Notation";
			InitControls ();
			InitButtons ();

			int width = VirtualForm.IsPortair ? VirtualForm.ScreenBounds.Width :
				VirtualForm.ScreenBounds.Height;
			int height = VirtualForm.IsPortair ? VirtualForm.ScreenBounds.Height :
				VirtualForm.ScreenBounds.Width;

			// On a 240x320 portrait screen the buttons sit at y = 320*17/20 - 2 = 270, and the
			// notation is 240*49/50 = 235 wide.
			menuButton.Location = new Point (menuButton.Location.X, height * 17 / 20 - 2);
			backButton.Location = new Point (backButton.Location.X, menuButton.Location.Y);
			
			notation.Size = new Size (width * 49 / 50, menuButton.Top - 4 -
				notation.Location.Y);

			SavePortair ();
		}

		//----------
		protected override MenuItem[] GetCustomMenuItems ()
		{
			ArrayList items = new ArrayList ();

			// A new Back item is made on each call, wired to the same handler as the back button.
			miBack = new MenuItem ();
			miBack.Click += new EventHandler (backButton_Click);
			miBack.Text = Manager.LocaleManager ["BACK"];
			items.Add (miBack);

			return (MenuItem[])(items.ToArray (typeof (MenuItem)));
		}

		protected override void OnLanguageChanged ()
		{
			base.OnLanguageChanged ();
			Caption = Manager.LocaleManager["NOTATION"];
			menuButton.Text = Manager.LocaleManager["MENU"];
			ExerciseNumber = exerciseNumber;
		}

		public override void LoadPortair ()
		{
			base.LoadPortair ();
			if (haveTask)
				notation.Reset ();
		}

		public override void RotateForm ()
		{
			// TaskManager must be set first, since this reads ActiveExercise; -1 there means no
			// exercise, so the notation is not reset.
			haveTask = !(taskManager.ActiveExercise == -1);

			int height = VirtualForm.IsPortair ? VirtualForm.ScreenBounds.Height :
				VirtualForm.ScreenBounds.Width;

			// Unlike the constructor, this uses 4/5 of ScreenBounds.Height and takes the notation
			// width from the orientation-dependent height value.
			menuButton.Location = new Point (menuButton.Location.X,
				VirtualForm.ScreenBounds.Height * 4 / 5 - 2);
			backButton.Location = new Point (backButton.Location.X, menuButton.Location.Y);
			notation.Size = new Size (height * 49 / 50, menuButton.Top - 4 -
				notation.Location.Y);


			if (haveTask)
				notation.Reset ();
		}

		// ------------------------
		private void InitControls ()
		{
			// Initial sizes come from the host; the constructor later recomputes the notation size
			// from the screen.
			int factor = VirtualForm.Is480x640 ? 2 : 1;

			notation = new Notation ();
			notation.Location = new Point (2 * factor, 22 * factor);
			notation.Size = new Size (Manager.Host.Width - 4 * factor,
				Manager.Host.Height - 49 * factor);
			notation.BackColor = Color.PapayaWhip;
			AddControl (notation);

			headerLabel = new Label ();
			headerLabel.Location = new Point (2 * factor, 2 * factor);
			headerLabel.Size = new Size (Manager.Host.Width - 4 * factor,
				20 * factor);
			headerLabel.Font = new Font ("System", 10, FontStyle.Bold);
			headerLabel.ForeColor = Color.Firebrick;
			AddControl (headerLabel);
		}

		private void InitButtons ()
		{
			int factor = VirtualForm.Is480x640 ? 2 : 1;

			int height = VirtualForm.IsPortair ? VirtualForm.ScreenBounds.Height :
				VirtualForm.ScreenBounds.Width;


			// The back icon is loaded from MainFormBase's resources and goes through an ImageList
			// scaled by factor.
			ResourceManager rm = new ResourceManager (typeof (MainFormBase));
			ImageList buttonImages = new ImageList ();
			buttonImages.Images.Add ((Image)rm.GetObject ("resource10"));
			buttonImages.ImageSize = new Size (29 * factor, 16 * factor);

			menuButton = new Button ();
			menuButton.Size = new Size (51 * factor, 22 * factor);
			menuButton.Text = "Menu";
			menuButton.Click += new EventHandler (Manager.MenuClickHandler);

			AddControl (menuButton);

			backButton = new ImageButton ();
			backButton.Size = new Size (38 * factor, 22 * factor);
			backButton.Image = buttonImages.Images [0];
			backButton.Click += new EventHandler (backButton_Click);
			AddControl (backButton);

			//Layout
			menuButton.Location = new Point (2 * factor, 
				height * 17 / 20 - 2);
			backButton.Location = new Point (57 * factor, menuButton.Location.Y);
		}

		private void backButton_Click (object sender, EventArgs e)
		{
			Close ();
		}
	}
}
