/*
 * Asks a typed or multiple-choice question through AskingTag's flow: the constructor finds the
 * correct AnswerTag child, CheckAnswer compares the user's QuestionInfo with it, and the overrides
 * send Right, Wrong or ShowRightAnswer to the UI.
 */
namespace Rendario.TrainingApps.Player.Tags {
	using System;
	/// <summary>
	/// Задает вопрос пользователю
	/// </summary>
	class QuestionTag : AskingTag {
		public QuestionKinds Kind;
		public string Text;
		public int Score;
		public int Penalty;
		private string rightText;
		private int rightNum;
		public QuestionTag() : base(TagTypes.Question) {}
		public QuestionTag(System.Xml.XmlNode node) : base(TagTypes.Question, node) {
			System.Collections.Hashtable attr = GetAttributes(node);
			if (attr == null)
				return;
			if (attr.ContainsKey("id"))
				ID = (string) attr["id"];
			if (attr.ContainsKey("kind")) {
				// Unknown kinds keep the default Edit set by SetDefaults.
				switch (((string) attr["kind"]).ToLower()) {
					case "edit" :
						Kind = QuestionKinds.Edit;
						break;
					case "select" :
						Kind = QuestionKinds.Select;
						break;
				}
			}
			if (attr.ContainsKey("text"))
				Text = (string) attr["text"];
			if (attr.ContainsKey("score"))
				Score = Convert.ToInt32((string) attr["score"]);
			if (attr.ContainsKey("penalty"))
				Penalty = Convert.ToInt32((string) attr["penalty"]);
			// Определяем правильный ответ
			rightNum = -1;
			// Each child is cast to AnswerTag; the first marked right wins, e.g. answers a, b
			// (right), c give rightNum 1 and rightText b. With none, rightNum stays -1 and
			// rightText null.
			for (int i = 0; i < Childs.Count; i++) {
				AnswerTag atag = (AnswerTag) Childs[i];
				if (atag.Right) {
					rightNum = i;
					rightText = atag.Value;
					break;
				}
			}
		}
		protected override void SetDefaults() {
			Kind = QuestionKinds.Edit;
			Text = null;
			Score = 0;
			Penalty = 0;
			base.SetDefaults();
		}
		/// <summary>
		/// Edit compares text with == (exact, case-sensitive); Select compares the chosen index.
		/// </summary>
		protected override bool CheckAnswer(XMLPlayer player, UserInfo info) {
			QuestionInfo questionInfo = (QuestionInfo) info;
			if (Kind == QuestionKinds.Edit)
				return questionInfo.AnswerText == rightText;
			else
				return questionInfo.AnswerNum == rightNum;
		}
		protected override bool RightAnswerActions(XMLPlayer player) {
			player.OnUICommand(UICommands.Right, null);
			return true;
		}
		protected override bool WrongAnswerActions(XMLPlayer player) {
			player.OnUICommand(UICommands.Wrong, null);
			return true;
		}
		/// <summary>
		/// Reached once all prompts are used; it sends rightText even for Select questions.
		/// </summary>
		protected override bool ForceAnswerActions(XMLPlayer player) {
			player.OnUICommand(UICommands.ShowRightAnswer, rightText);
			return true;
		}
	}
}
