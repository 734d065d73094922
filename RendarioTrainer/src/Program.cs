using System;
using System.IO;
using System.Windows.Forms;
using Rendario.TrainingApps.Common;

namespace Rendario.TrainingApps.Trainer
{
	public class Program
	{
		/// <summary>
		/// The paths are stored before TrainerForm is first touched, so they win over the ones
		/// MainFormBase's static constructor would store.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			string sep = Path.DirectorySeparatorChar.ToString();
			string dataPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Data") + sep;
			Config.AddValue("BasePath", dataPath + "Base" + sep);
			Config.AddValue("MediaPath", dataPath + "Media" + sep);
			Config.AddValue("DataPath", dataPath);
			Application.Run(new TrainerForm());
		}
	}
}
