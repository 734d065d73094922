/*
 * Holds an OnMove handler; StartTag keeps the first one, and XMLPlayer.ProcessMove runs it each
 * move, then clears its Executed flags for the next.
 */
namespace Rendario.TrainingApps.Player.Tags {
	/// <summary>
	/// Обработчик OnMove
	/// </summary>
	class OnMoveTag : Tag {
		public OnMoveTag() : base(TagTypes.OnMove) {}
		public OnMoveTag(System.Xml.XmlNode node) : base(TagTypes.OnMove, node) {
			System.Collections.Hashtable attr = GetAttributes(node);
			if (attr == null)
				return;
			if (attr.ContainsKey("id"))
				ID = (string) attr["id"];
		}
	}
}
