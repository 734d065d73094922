/*
 * Holds a prompt as an array of kind and data items. Clone copies the array and each item but
 * shares each data object, so overwriting an item's data in a clone leaves the original untouched.
 * IsEmpty treats a null and a zero-length array alike, and Empty builds a fresh instance on each
 * call.
 */
using Rendario.Chess.Gamer;
using Rendario.TrainingApps.Player.Tags;

namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// Summary description for Prompt.
	/// </summary>
	public class PromptItem
	{
		public PromptItemKinds kind;
		public object          data;

		public PromptItem(PromptItemKinds kind, object data)
		{
			this.kind = kind;
			this.data = data;
		}
	}
	
	public class Prompt : System.ICloneable
	{
		public PromptItem[] items;

		public bool IsEmpty
		{
			get
			{
				if (items == null)
					return true;
				if (items.Length == 0)
					return true;

				return false;
			}
		}

		public object Clone()
		{
			Prompt newobj = new Prompt();
			newobj.items = new PromptItem[items.Length];
			for (int i=0; i < items.Length; i++)
			{
				newobj.items[i] = new PromptItem(items[i].kind, items[i].data);
			}
			return newobj;
		}

		public static Prompt Empty
		{
			get
			{
				Prompt p = new Prompt();
				p.items = new PromptItem[0];
				return p;
			}
		}
	}
}
