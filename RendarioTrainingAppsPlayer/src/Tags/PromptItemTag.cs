/*
 * Parses one prompt item element into a kind and a data string. It recognises markers, blink and
 * forcemove case-insensitively, and any other value leaves the kind unchanged. It has no Execute
 * override; PromptPatternTag reads its Kind and Data fields directly.
 */
using System;
using System.Xml;
using System.Collections;

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for PromptItemTag.
	/// </summary>
	internal class PromptItemTag : Tag
	{
		public PromptItemKinds Kind;
		public string Data;

		public PromptItemTag() : base(TagTypes.PromptItem)
		{
		}

		public PromptItemTag(XmlNode node) : base(TagTypes.PromptItem, node)
		{
			Hashtable attrs = GetAttributes(node);

			if (attrs == null)
				return;

			if (attrs.ContainsKey("id"))
				ID = (string)attrs["id"];

			if (attrs.ContainsKey("kind"))
			{
				string kind = ((string)attrs["kind"]).ToLower();

				if (kind == "markers")
					Kind = PromptItemKinds.Markers;
				else if (kind == "blink")
					Kind = PromptItemKinds.Blink;
				else if (kind == "forcemove")
					Kind = PromptItemKinds.ForceMove;
			}

			if (attrs.ContainsKey("data"))
				Data = (string)attrs["data"];
		}

		/// <summary>
		/// Defaults are kind None and no data.
		/// </summary>
		protected override void SetDefaults()
		{
			Kind = PromptItemKinds.None;
			Data = null;
			
			base.SetDefaults();
		}
	}
}
