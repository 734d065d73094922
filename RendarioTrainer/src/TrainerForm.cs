using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rendario.TrainingApps.Common;

namespace Rendario.TrainingApps.Trainer
{
	/// <summary>
	/// The chess trainer: one game base, one course per language.
	/// </summary>
	public class TrainerForm : MainFormBase
	{
		/// <summary>
		/// The form fills the screen, as on the device, so the landscape layout has its room.
		/// </summary>
		public TrainerForm() : base("Chess Trainer", "splash.bmp")
		{
			StartPosition = FormStartPosition.Manual;
			Bounds = Screen.PrimaryScreen.Bounds;
		}

		/// <summary>
		/// A new border (the window header option) changes the client area; Mono resizes its
		/// window to it only when the size changes, so the form steps through another size back to
		/// the screen's bounds.
		/// </summary>
		protected override void OnStyleChanged(EventArgs e)
		{
			base.OnStyleChanged(e);
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			Bounds = new Rectangle(screen.X, screen.Y, screen.Width, screen.Height - 1);
			Bounds = screen;
		}

		/// <summary>
		/// A language gets its content when "course_" + its name + ".txt" is in BasePath;
		/// slot 0, the default language, always does.
		/// </summary>
		protected override void LoadBases()
		{
			string basePath = Config.GetString("BasePath");
			string[] languages = localeManager.Languages;
			for (int i = 0; i < languages.Length; i++)
			{
				string courseFile = basePath + "course_" + languages[i] + ".txt";
				if (i == 0 || File.Exists(courseFile))
				{
					contentManagers[i] = new ContentManager();
					contentManagers[i].AddBase(basePath + "base.txt", courseFile, basePath + "course.dif");
				}
			}
		}
	}
}
