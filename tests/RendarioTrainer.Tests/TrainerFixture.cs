using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rendario.TrainingApps.Common;
using Rendario.Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendario.TrainingApps.Trainer.Tests
{
	public delegate bool Condition();

	/// <summary>
	/// Starts the trainer as Program.Main does, reads the screens' private fields, clicks, pumps,
	/// and closes the message boxes a click opens.
	/// </summary>
	public class Trainer
	{
		public static string DataPath;
		/// <summary>Caption and text ("caption|text") of each dialog closed by the timer.</summary>
		public static ArrayList Dialogs = new ArrayList();
		static System.Windows.Forms.Timer timer;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static TrainerForm Start()
		{
			string sep = Path.DirectorySeparatorChar.ToString();
			DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data") + sep;
			Config.AddValue("BasePath", DataPath + "Base" + sep);
			Config.AddValue("MediaPath", DataPath + "Media" + sep);
			Config.AddValue("DataPath", DataPath);
			File.Delete(DataPath + "users.dat");
			File.Delete(DataPath + "options.dat");
			VirtualForm.ScreenBounds = Screen.PrimaryScreen.Bounds;
			VirtualForm.IsPortair = VirtualForm.ScreenBounds.Height > VirtualForm.ScreenBounds.Width;
			VirtualForm.Is480x640 = VirtualForm.ScreenBounds.Width == 480 || VirtualForm.ScreenBounds.Height == 480;
			Dialogs.Clear();
			TrainerForm form = new TrainerForm();
			form.Show();
			Pump(100);
			return form;
		}

		/// <summary>Stops the dialog timer and closes the trainer.</summary>
		public static void End(Form form)
		{
			if (timer != null)
				timer.Stop();
			form.Close();
			form.Dispose();
			Pump(50);
		}

		public static object Get(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
				if (f != null)
					return f.GetValue(o);
			}
			throw new ArgumentException(name);
		}

		public static object Call(object o, string name, params object[] args)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, All | BindingFlags.DeclaredOnly);
				if (m != null)
					return m.Invoke(o, args);
			}
			throw new ArgumentException(name);
		}

		public static void Click(object control)
		{
			if (control is Button)
				((Button)control).PerformClick();
			else if (control is MenuItem)
				((MenuItem)control).PerformClick();
			else
				Call(control, "OnClick", EventArgs.Empty);
			Pump(50);
		}

		public static void Pump(int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			do
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
			while (DateTime.Now < end);
		}

		public static bool PumpUntil(Condition condition, int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!condition() && DateTime.Now < end)
				Pump(10);
			return condition();
		}

		/// <summary>
		/// From now on until End, every open form but the trainer's is closed on a timer tick
		/// (a message box blocks the click that opened it) and recorded in Dialogs.
		/// </summary>
		public static void CloseDialogs()
		{
			if (timer == null)
			{
				timer = new System.Windows.Forms.Timer();
				timer.Interval = 100;
				timer.Tick += new EventHandler(timer_Tick);
			}
			timer.Start();
		}

		static void timer_Tick(object sender, EventArgs e)
		{
			ArrayList forms = new ArrayList(Application.OpenForms);
			foreach (Form f in forms)
			{
				if (f is MainFormBase)
					continue;
				FieldInfo text = f.GetType().GetField("msgbox_text", All);
				Dialogs.Add(f.Text + "|" + (text != null ? text.GetValue(f) : ""));
				f.Close();
			}
		}
	}
}
