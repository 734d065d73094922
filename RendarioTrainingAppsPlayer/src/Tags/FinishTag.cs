/*
 * Ends the current task when executed: setting player.finished makes XMLPlayer.Continue leave its
 * move loop and then run the OnFinish handler.
 */
namespace Rendario.TrainingApps.Player.Tags {
	/// <summary>
	/// Тегом завершается выполнение задачи
	/// </summary>
	class FinishTag : Tag {
		public FinishTag() : base(TagTypes.Finish) {}
		public FinishTag(System.Xml.XmlNode node) : base(TagTypes.Finish, node) {
			System.Collections.Hashtable attr = GetAttributes(node);
			if (attr == null)
				return;
			if (attr.ContainsKey("id"))
				ID = (string) attr["id"];
		}
		public override bool Execute(XMLPlayer player) {
			// Если не совпадают идентификаторы задач
			if (! CheckID(player)) {
				Executed = true;
				return Executed;
			}
			player.finished = true;
			// Returning false stops the surrounding tag list at this tag.
			return false;
		}
	}
}
