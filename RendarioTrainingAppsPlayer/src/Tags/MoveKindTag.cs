namespace Rendario.TrainingApps.Player.Tags {
	using System;
	using Rendario.Chess.Gamer;
	/// <summary>
	/// Запрос у пользователя хода
	/// </summary>
	class MoveKindTag : AskingTag {
		public MoveKinds Kind;
		public int Time;
		public int Score;
		public int Penalty;
		public MoveKindTag() : base(TagTypes.MoveKind) { }
		public MoveKindTag(System.Xml.XmlNode node) : base(TagTypes.MoveKind, node) {
			System.Collections.Hashtable attr = GetAttributes(node);
			if (attr == null)
				return;
			if (attr.ContainsKey("id"))
				ID = (string) attr["id"];
			if (attr.ContainsKey("kind")) {
				switch (((string) attr["kind"]).ToLower()) {
					case "important" :
						Kind = MoveKinds.Important;
						break;
					case "alter" :
						Kind = MoveKinds.Alter;
						break;
				}
			}
			if (attr.ContainsKey("time"))
				Time = Convert.ToInt32((string) attr["time"]);
			if (attr.ContainsKey("score"))
				Score = Convert.ToInt32((string) attr["score"]);
			if (attr.ContainsKey("penalty"))
				Penalty = Convert.ToInt32((string) attr["penalty"]);
		}
		protected override void SetDefaults() {
			Kind = MoveKinds.Important;
			Time = 0;
			Score = 0;
			Penalty = 0;
			base.SetDefaults();
		}
		protected override bool RightAnswerActions(XMLPlayer player) {
			// The move is marked as made, so ProcessMove does not animate it again. The UI plays
			// the user's move itself.
			player.curBoardMoveMade = true;
			// Перейти к СЛЕДУЮЩЕЙ позиции
			player.Gamer.LnMove();
			// Запоминаем конец хода
			player.lastCounter = player.gamer.Counter;
			// Переходим на следующий ход
			player.gamer.LnGotoAB(player.gamer.LnCur + 1, false);
			// После того, как пользователь сделает выбор UI сам сделает ход
			player.OnUICommand(UICommands.Right, null);
			// true gives control back to the UI, so the player waits for Continue.
			return true;
		}
		protected override bool WrongAnswerActions(XMLPlayer player) {
			player.OnUICommand(UICommands.Wrong, null);
			return true;
		}
		protected override bool ForceAnswerActions(XMLPlayer player) {
			// Устанавливаем последним ходом текущий - когда задача будет
			// заверешена, ход обнулится
			player.lastCounter = player.gamer.Counter;
			// Показываем ход
			player.OnUICommand(UICommands.AnimateMove, player.curMove);
			// Переходим на следующий ход
			player.gamer.LnGotoAB(player.gamer.LnCur + 1, false);
			// Показатель того, что на доске ход был уже сделан
			player.curBoardMoveMade = true;
			return true;
		}
		protected override bool WrongRecoverActions(XMLPlayer player) {
			// Рисуем позицию без хода
			player.OnUICommand(UICommands.BoardRedraw, null);
			return false;
		}
		protected override bool CheckAnswer(XMLPlayer player, UserInfo info) {
			MoveInfo moveInfo = (MoveInfo) info;
			Move move = moveInfo.UserMove;
			// Only the squares are compared. The promotion piece is checked only when the user's
			// move is a promotion.
			if (move.OldPos == player.curMove.OldPos && move.NewPos == player.curMove.NewPos) {
				if (move.FPromotion && move.EPiece != player.curMove.EPiece)
					return false;
				return true;
			}
			return false;
		}
	}
}
