/*
 * Keeps at most one data value per prompt item kind, each with a count of moves it stays valid
 * for. AddData replaces any earlier entry of the same kind. TimePassed decrements every count and
 * drops entries that reach zero, so data added with moves 1 survives no call and data added with 3
 * survives two.
 */
using System.Collections;
using Rendario.TrainingApps.Player.Tags;

namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// Summary description for PromptDataContainer.
	/// </summary>
	internal class PromptDataContainer
	{
		private class DataAndTime
		{
			public object data;
			public int moves;

			public DataAndTime(object data, int moves)
			{
				this.data = data;
				this.moves = moves;
			}
		}

		Hashtable         table;

		public PromptDataContainer()
		{
			table = new Hashtable();
		}

		public void AddData(PromptItemKinds kind, object data, int moves)
		{
			DataAndTime dt = new DataAndTime(data, moves);
			if (table.ContainsKey(kind))
				table[kind] = dt;
			else
				table.Add(kind, dt);
		}

		public bool GetData(PromptItemKinds kind, ref object data)
		{
			if (!table.ContainsKey(kind))
				return false;

			data = ((DataAndTime)table[kind]).data;
			return true;
		}

		public void TimePassed()
		{
			Hashtable newtable = new Hashtable();
			DataAndTime dt;

			foreach (DictionaryEntry de in table)
			{
				dt = (DataAndTime)de.Value;
				// A new table is built so the Hashtable is not changed while it is enumerated; an
				// entry added with a count of zero or less is still readable until the first call.
				dt.moves--;
				if (dt.moves > 0)
					newtable.Add(de.Key, dt);
			}

			table = newtable;
		}
	}
}
