namespace Rendario.TrainingApps.Player.Tags {
	/// <summary>
	/// Обработчик, для которого требуется ввод информации
	/// </summary>
	class AskingTag : Tag {
		/// <summary>
		/// Был ли введен неправильный ответ?
		/// </summary>
		private bool needRecover;
		public AskingTag(TagTypes type) : base(type) {}
		public AskingTag(TagTypes type, System.Xml.XmlNode node) : base(type, node) {}
		public override void ClearExecuted() {
			base.ClearExecuted();
			needRecover = false;
		}
		/// <summary>
		/// Проверка правильности введенной информации
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		protected virtual bool CheckAnswer(XMLPlayer player, UserInfo info) { return true; }
		/// <summary>
		/// Проверка на необходимость выдачи подсказок
		/// </summary>
		/// <param name="player"></param>
		/// <returns>true, если необходимо выдать подсказку</returns>
		private bool CheckPrompts(XMLPlayer player) {
			// Once the errors reach the number of prompts, the tag counts as done, the correct
			// answer is shown, and nothing more is asked.
			if (player.lastErrors >= player.promptManager.PromptsTotal) {
				Executed = true;
				player.promptManager.Reset();
				player.lastErrors = 0;
				player.totalAskingTags++;
				player.OnUICommand(UICommands.HidePrompts, null);
				return ForceAnswerActions(player);
			}
			// Если выдача очередной подсказки необходима
			if (player.lastErrors == player.promptManager.PromptsUsed) {
				// Запрашиваем очередную подсказку
				Prompt prompt = player.promptManager.GetNextPrompt(player);
				// Показываем подсказку
				if (prompt != null) {
					player.OnUICommand(UICommands.ShowPrompt, prompt);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Получение ответа пользователя или ожидание других комманд
		/// </summary>
		/// <param name="player"></param>
		/// <returns>false, если обработка тега продолжается</returns>
		public sealed override bool Execute(XMLPlayer player) {
			// Если тег успешно закончен
			if (Executed)
				return true;
			// Если не совпадают идентификаторы задач
			if (! CheckID(player)) {
				Executed = true;
				return Executed;
			}
			// Запрашиваем ответ пользователя
			UserInfo info = player.GetInfo();
			// Пользователь еще не ответил, если null
			if (info == null) {
				// Если в прошлый раз ответ был неправильным, то следует восстановить состояние
				if (needRecover) {
					// The recover step runs only once, before the next question is asked after a
					// wrong answer.
					needRecover = false;
					if (WrongRecoverActions(player))
						return false;
				}
				// Если есть необходимость в выдаче подсказки
				if (CheckPrompts(player))
					return false;
				// Новая попытка верного ответа
				player.totalAttempts++;
				// Просим пользователя ввести что-нибудь
				player.OnAskUser(this);
				// Дальше мы не пойдем, пока пользователь не введет что-нибудь допустимое
				return false;
			}
			// Если ответ правильный
			if (CheckAnswer(player, info)) {
				// Тег полностью завершен
				Executed = true;
				// Сбрасываем счетчик ошибок тега
				player.promptManager.Reset();
				// Only the active tag's errors are cleared; totalErrors keeps every error.
				player.lastErrors = 0;
				// Подсчет завершенного тега
				player.totalAskingTags++;
				// Скрыть все возможные подсказки
				player.OnUICommand(UICommands.HidePrompts, null);
				// Выполняем действия при правильном ответе
				return ! RightAnswerActions(player);
			}
			// Ошибка еще одна - подсчитываем счетчик
			player.lastErrors++;
			// The error also counts toward the score penalty, even if a prompt then helps.
			player.totalErrors++;
			// Выставляем неправильный ответ (чтобы указать перед запросом новой информации,
			// что следует восстановить состояние
			needRecover = true;
			// Скрыть все возможные подсказки
			player.OnUICommand(UICommands.HidePrompts, null);
			// Выполняем действия при неправильном ответе
			return ! WrongAnswerActions(player);
		}
		/// <summary>
		/// Выполняется, когда ответ пользователя правильный
		/// </summary>
		/// <param name="player"></param>
		/// <returns>true, если объект возвращает управление</returns>
		protected virtual bool RightAnswerActions(XMLPlayer player) { return false; }
		/// <summary>
		/// Выполняется, когда ответ пользователя неправильный
		/// </summary>
		/// <param name="player"></param>
		/// <returns>true, если объект возвращает управление</returns>
		protected virtual bool WrongAnswerActions(XMLPlayer player) { return false; }
		/// <summary>
		/// Выполняется, когда необходимо показать правильный ответ пользователю
		/// </summary>
		/// <param name="player"></param>
		/// <returns>true, если объект возвращает управление</returns>
		protected virtual bool ForceAnswerActions(XMLPlayer player) { return false; }
		/// <summary>
		/// Выполняется, когда ответ пользователя неправильный, однако новая попытка еще не началась
		/// </summary>
		/// <param name="player"></param>
		/// <returns>true, если объект возвращает управление</returns>
		protected virtual bool WrongRecoverActions(XMLPlayer player) { return false; }
	}
}
