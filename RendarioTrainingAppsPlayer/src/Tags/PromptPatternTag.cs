/*
 * On execution, builds the prompt manager's pattern from the child prompt tags. Each child becomes
 * a Prompt whose items copy the kind and data of its item tags.
 */
using System.Xml;
using System.Collections;

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for PromptPatternTag.
	/// </summary>
	internal class PromptPatternTag : Tag
	{
		public PromptPatternTag() : base(TagTypes.PromptPattern)
		{
		}

		public PromptPatternTag(XmlNode node) : base(TagTypes.PromptPattern, node)
		{
			Hashtable attrs = GetAttributes(node);

			if (attrs == null)
				return;

			if (attrs.ContainsKey("id"))
				ID = (string)attrs["id"];
		}

		public override bool Execute(XMLPlayer player)
		{
			if (Executed)
				return true;

			if (!CheckID(player))
			{
				Executed = true;
				return Executed;
			}

			Prompt[] pattern = null;

			if (Childs.Count > 0)
			{
				ArrayList prompts = new ArrayList();

				for (int i=0; i < Childs.Count; i++)
				{
					PromptTag p = (PromptTag)Childs[i];
					Prompt prompt = new Prompt();
					
					// The array is sized to the child count before the loop.
					prompt.items = new PromptItem[p.Childs.Count];
					bool forceMove = false;
					for (int j=0; j < p.Childs.Count; j++)
					{
						PromptItemTag item = (PromptItemTag)p.Childs[j];
						// A ForceMove item ends the whole pattern. This prompt, including the
						// items already copied into it, and every later prompt are left out.
						if (item.Kind == PromptItemKinds.ForceMove)
						{
							forceMove = true;
							break;
						}
						prompt.items[j] = new PromptItem(item.Kind, item.Data);
					}
					if (forceMove)
						break;
					prompts.Add(prompt);
				}
			
				if (prompts.Count > 0)
					pattern = (Prompt[])prompts.ToArray(typeof(Prompt));
			}

			// A null pattern comes from having no children or a ForceMove in the first prompt, and
			// it makes the manager install a single empty prompt.
			player.promptManager.Pattern = pattern;

			Executed = true;
			return Executed;
		}
	}
}
