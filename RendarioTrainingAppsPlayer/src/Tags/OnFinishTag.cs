/*
 * Holds an OnFinish handler; StartTag keeps the first such child, and XMLPlayer.Continue executes
 * it once the task's moves are done.
 */
namespace Rendario.TrainingApps.Player.Tags {
	/// <summary>
	/// Обработчик OnFinish
	/// </summary>
	class OnFinishTag : Tag {
		public OnFinishTag() : base(TagTypes.OnFinish) {}
		public OnFinishTag(System.Xml.XmlNode node) : base(TagTypes.OnFinish, node) {
			System.Collections.Hashtable attr = GetAttributes(node);
			if (attr == null)
				return;
			if (attr.ContainsKey("id"))
				ID = (string) attr["id"];
		}
	}
}
