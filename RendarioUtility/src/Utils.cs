using System;

namespace Rendario.Utility
{
	public class Utils
	{
		/// <summary>
		/// Seconds as "hh:mm:ss", e.g. 3725 gives "01:02:05".
		/// </summary>
		public static string SecondsToString(int seconds)
		{
			return String.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}
	}
}
