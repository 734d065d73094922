using System;
using System.IO;
using System.Windows.Forms;
using Rendario.Controls;

namespace PositionSetupExample
{
	/// <summary>
	/// A form holding a PositionSetup: set from the EPD given on the command line (else the
	/// initial position); prints the EPD when the form closes.
	/// </summary>
	public class Program
	{
		private static PositionSetup setup;

		[STAThread]
		public static void Main(string[] args)
		{
			string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location) + Path.DirectorySeparatorChar;
			setup = new PositionSetup(dir + "Standard_24_brd.bmp", dir + "Standard_24_pcs.bmp");
			if (args.Length > 0)
				setup.EPD = String.Join(" ", args);

			Form form = new Form();
			form.Text = "Position setup";
			form.ClientSize = setup.Size;
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new System.Drawing.Point(0, 0);
			form.Controls.Add(setup);
			form.Closed += new EventHandler(form_Closed);
			Application.Run(form);
		}

		private static void form_Closed(object sender, EventArgs e)
		{
			Console.WriteLine(setup.EPD);
		}
	}
}
