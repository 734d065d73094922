/*
 * Represents a prompt element that reads only an optional id; PromptPatternTag turns its item
 * children into a Prompt.
 */
using System.Xml;
using System.Collections;

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for PromptTag.
	/// </summary>
	internal class PromptTag : Tag
	{
		public PromptTag() : base(TagTypes.Prompt)
		{
		}

		public PromptTag(XmlNode node) : base(TagTypes.Prompt, node)
		{
			Hashtable attrs = GetAttributes(node);

			if (attrs == null)
				return;

			if (attrs.ContainsKey("id"))
				ID = (string)attrs["id"];

		}
	}
}
