/*
 * Holds a time control made of a type, a number of seconds and a per-move increment, and can parse
 * it from a compact string. The default is AllTime with Int32.MaxValue seconds and no increment.
 * That default stays when the string is null, is shorter than two characters, or starts with
 * neither 'a' nor 't'.
 */
using System;
using Rendario.TrainingApps.Player.Tags;

namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// Summary description for TaskTime.
	/// </summary>
	internal class TaskTime
	{
		public TimeTypes Type;
		public int       Seconds;
		public int       Increment;

		public TaskTime()
		{
			Type = TimeTypes.AllTime;
			Seconds  = Int32.MaxValue;
			Increment = 0;
		}

		public TaskTime(TimeTypes type, int seconds, int inc)
		{
			Type = type;
			Seconds = seconds;
			Increment = inc;
		}

		public TaskTime(string str) : this()
		{
			if (str == null)
				return;
			if (str.Length < 2)
				return;

			// parsing first instance, i.e. time type - all or each
			if (str[0] == 'a')
				Type = TimeTypes.AllTime;
			else if (str[0] == 't')
				Type = TimeTypes.SingleTime;
			else
				return;

			// now getting time and increment
			int incplace = str.IndexOfAny("+-".ToCharArray());
			// For example, "t30+5" gives SingleTime with 30 seconds and an increment of 5, "a60-2"
			// gives AllTime with 60 seconds and an increment of -2, and "a120" gives 120 seconds
			// with no increment.
			if (incplace != -1)
			{
				Seconds = Convert.ToInt32(str.Substring(1, incplace-1));
				Increment = Convert.ToInt32(str.Substring(incplace+1));
				if (str[incplace] == '-')
					Increment = -Increment;
			}
			else
			{
				Seconds = Convert.ToInt32(str.Substring(1));
			}
		}

	}
}
