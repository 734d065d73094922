/*
 * Parses a prompt data element into a kind, a data string and a move count, and on execution
 * passes them to the player's prompt manager. SetDefaults gives None, null and 1.
 */
using System;
using System.Xml;
using System.Collections;

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for PromptDataTag.
	/// </summary>
	internal class PromptDataTag : Tag
	{
		public PromptItemKinds Kind;
		public string          Data;
		public int             Moves;

		public PromptDataTag() : base(TagTypes.PromptData)
		{
		}

		public PromptDataTag(XmlNode node)  : base(TagTypes.PromptData, node)
		{
			Hashtable attrs = GetAttributes(node);

			if (attrs == null)
				return;

			if (attrs.ContainsKey("id"))
				ID = (string)attrs["id"];

			if (attrs.ContainsKey("kind"))
			{
				// Matching is case-insensitive through ToLower. Only markers and blink are
				// recognised; any other value leaves the kind unchanged.
				string kind = ((string)attrs["kind"]).ToLower();

				if (kind == "markers")
					Kind = PromptItemKinds.Markers;
				else if (kind == "blink")
					Kind = PromptItemKinds.Blink;
			}

			if (attrs.ContainsKey("data"))
				Data = (string)attrs["data"];

			// Convert.ToInt32 throws a FormatException on non-numeric text.
			if (attrs.ContainsKey("moves"))
				Moves = Convert.ToInt32((string)attrs["moves"]);
		}

		protected override void SetDefaults()
		{
			Kind = PromptItemKinds.None;
			Data = null;
			Moves = 1;
			
			base.SetDefaults();
		}

		public override bool Execute(XMLPlayer player)
		{
			if (Executed)
				return true;

			// When CheckID fails, the tag is still marked executed, so later calls skip it and add
			// no data.
			if (!CheckID(player))
			{
				Executed = true;
				return Executed;
			}

			player.promptManager.AddData(Kind, Data, Moves);

			Executed = true;
			return Executed;
		}
	}
}
