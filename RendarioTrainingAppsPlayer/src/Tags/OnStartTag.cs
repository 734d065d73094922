/*
 * Holds an OnStart handler; StartTag keeps the first one and runs it before marking itself
 * executed, so unfinished children delay the task start.
 */
namespace Rendario.TrainingApps.Player.Tags {
	/// <summary>
	/// Обработчик OnStart
	/// </summary>
	class OnStartTag : Tag {
		public OnStartTag() : base(TagTypes.OnStart) {}
		public OnStartTag(System.Xml.XmlNode node) : base(TagTypes.OnStart, node) {
			System.Collections.Hashtable attr = GetAttributes(node);
			if (attr == null)
				return;
			if (attr.ContainsKey("id"))
				ID = (string) attr["id"];
		}
	}
}
