/*
 * Represents one answer option of a question, filled from an XML node's attributes; QuestionTag
 * scans these children for the first with Right set, and XMLPlayer.OnAskUser shows their Values as
 * choices.
 */
namespace Rendario.TrainingApps.Player.Tags {
	using System;
	/// <summary>
	/// Вариант ответа для вопроса
	/// </summary>
	class AnswerTag : Tag {
		public string Value;
		public bool Right;
		public int Score;
		public AnswerTag() : base(TagTypes.Answer) {}
		public AnswerTag(System.Xml.XmlNode node) : base(TagTypes.Answer, node) {
			System.Collections.Hashtable attr = GetAttributes(node);
			if (attr == null)
				return;
			if (attr.ContainsKey("id"))
				ID = (string) attr["id"];
			if (attr.ContainsKey("right")) {
				// Matched ignoring case; any other value leaves Right false.
				switch (((string) attr["right"]).ToLower()) {
					case "true" :
						Right = true;
						break;
					case "false" :
						Right = false;
						break;
				}
			}
			if (attr.ContainsKey("value"))
				Value = (string) attr["value"];
			if (attr.ContainsKey("score"))
				Score = Convert.ToInt32((string) attr["score"]);
		}
		protected override void SetDefaults() {
			Value = null;
			Right = false;
			Score = 0;
			base.SetDefaults();
		}
	}
}
