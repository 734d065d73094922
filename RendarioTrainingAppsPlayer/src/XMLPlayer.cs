namespace Rendario.TrainingApps.Player
{
	using System;
	using System.Collections;
	using Rendario.Chess.Gamer;
	using Rendario.TrainingApps.Player.Tags;
	
	/// <summary>
	/// Обрабатывает аргументы, посылаемые при изменении состояния задачи
	/// </summary>
	public class TaskStatusEventArgs : EventArgs 
	{
		/// <summary>
		/// Идентификатор задачи
		/// </summary>
		private string id;
		/// <summary>
		/// Заголовок задачи
		/// </summary>
		private string caption;
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		/// <param name="id">Идентификатор задачи</param>
		/// <param name="caption">Заголовок задачи</param>
		public TaskStatusEventArgs(string id, string caption) {
			this.id = id;
			this.caption = caption;
		}
		/// <summary>
		/// Получает и устанавливает идентификатор задачи
		/// </summary>
		public string ID {
			get { return id; }
			set { id = value; }
		}
		/// <summary>
		/// Получает и устанавливает заголовок задачи
		/// </summary>
		public string Caption {
			get { return caption; }
			set { caption = value; }
		}
	}
	/// <summary>
	/// Обрабатывает аргументы, посылаемые с командой для UI
	/// </summary>
	public class UIEventArgs : EventArgs
	{
		/// <summary>
		/// Команда для UI
		/// </summary>
		private UICommands command;
		/// <summary>
		/// Сопутствующая команде информация
		/// </summary>
		private object data;
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		/// <param name="command">Команда для UI</param>
		/// <param name="data">Сопутствующая команде информация</param>
		public UIEventArgs(UICommands command, object data) {
			this.command = command;
			this.data = data;
		}
		/// <summary>
		/// Получает и устанавливает команду для UI
		/// </summary>
		public UICommands Command {
			get { return command; }
			set { command = value; }
		}
		/// <summary>
		/// Получает и устанавливает информацию для команды
		/// </summary>
		public object Data {
			get { return data; }
			set { data = value; }
		}
	}
	/// <summary>
	/// Обрабатывает аргументы, посылаемые при запросе вопроса пользователю
	/// </summary>
	public class QuestionEventArgs : EventArgs
	{
		/// <summary>
		/// Текст вопроса
		/// </summary>
		private string text;
		/// <summary>
		/// Тип вопроса
		/// </summary>
		private QuestionKinds kind;
		/// <summary>
		/// Варианты ответа на вопрос
		/// </summary>
		private string[] answers;
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		public QuestionEventArgs() {
		}
		/// <summary>
		/// Текст вопроса
		/// </summary>
		public string Text {
			get { return text; }
			set { text = value; }
		}
		/// <summary>
		/// Варианты ответа на вопрос
		/// </summary>
		public string[] Answers {
			get { return answers; }
			set { answers = value; }
		}
		/// <summary>
		/// Тип вопроса
		/// </summary>
		public QuestionKinds Kind {
			get { return kind; }
			set { kind = value; }
		}
	}
	/// <summary>
	/// Обрабатывает аргументы, посылаемые при ожидании ввода хода
	/// </summary>
	public class MoveEventArgs : EventArgs
	{
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		public MoveEventArgs() {
		}
	}
	/// <summary>
	/// Проигрывает интерактивные задачи
	/// </summary>
	public class XMLPlayer
	{
		/// <summary>
		/// Список стартовых позиций
		/// </summary>
		private Hashtable startPositions;
		/// <summary>
		/// Список обработчиков событий, выполняемых ДО начала хода
		/// </summary>
		private Hashtable beforeTags;
		/// <summary>
		/// Список обработчиков событий, выполняемых ПОСЛЕ окончания хода
		/// </summary>
		private Hashtable afterTags;
		/// <summary>
		/// Идентификатор текущей задачи
		/// </summary>
		private string curID;
		/// <summary>
		/// Тег текущей задачи
		/// </summary>
		private StartTag curStartTag;
		/// <summary>
		/// Номер очередного хода
		/// </summary>
		private int curCounter;
		/// <summary>
		/// Номер последнего показанного на доске хода
		/// </summary>
		internal int lastCounter;
		/// <summary>
		/// Общее число ходов в задаче
		/// </summary>
		private int totalMoves;
		/// <summary>
		/// Информация, введенная пользователем
		/// </summary>
		private UserInfo acquiredInfo;
		/// <summary>
		/// Текущая аннотированная строка с записью сделанных ходов
		/// </summary>
		private string annotatedMoveString;
		/// <summary>
		/// Новый шахматист
		/// </summary>
		internal Nota gamer;
		/// <summary>
		/// Текущий ход в игре
		/// </summary>
		internal Move curMove;
		/// <summary>
		/// Закончена ли задача?
		/// </summary>
		internal bool finished;
		/// <summary>
		/// Был ли уже сделан ход на шахматной доске?
		/// </summary>
		internal bool curBoardMoveMade;
		/// <summary>
		/// Менеджер подсказок
		/// </summary>
		internal PromptManager promptManager;
		/// <summary>
		/// Количество ошибок для ТЕКУЩЕГО интерактивного тега. ВАЖНО! При корректном ответе
		/// обнуляется только ЦЕЛИКОМ АКТИВНЫЙ для текущего хода тег, остальные ФИКСИРУЮТСЯ в
		/// lastErrors и учитываются в totalErrors. В результате получается, например, такая
		/// картина:
		/// 
		/// lastErrors:  1  2
		/// tag 1     [xx  x ][@6][x ]
		/// lastErrors:        1  2  3
		/// tag 2     [xx  x ][@6][xx ]
		/// 
		/// По ошибкам засчитываются подсказки @6, но не учитывается последняя ошибка тега 1,
		/// а затем обе ошибки тега 2.
		/// </summary>
		internal int lastErrors;
		/// <summary>
		/// Количество УДАЧНЫХ попыток
		/// </summary>
		internal int totalAttempts;
		/// <summary>
		/// Полное число ошибок (нарастающим итогом)
		/// </summary>
		internal int totalErrors;
		/// <summary>
		/// Полное число интерективных тегов
		/// </summary>
		internal int totalAskingTags;
		/// <summary>
		/// Срабатывает при перезагрузке плеера
		/// </summary>
		public event EventHandler PlayerReset; 
		/// <summary>
		/// Срабатывает при начале задачи
		/// </summary>
		public event TaskStatusEventHandler TaskStart;
		/// <summary>
		/// Срабатывает при окончании задачи
		/// </summary>
		public event TaskStatusEventHandler TaskEnd;
		/// <summary>
		/// Срабатывает при каждой команде для UI
		/// </summary>
		public event UIEventHandler UICommand;
		/// <summary>
		/// Срабатывает при необходимости ввода информации пользователем
		/// </summary>
		public event EventHandler AskUser;
		/// <summary>
		/// Шахматист, отвечающий за генерацию ходов и отмену/перехода к следующему/предыдущему ходу
		/// </summary>
		public Nota Gamer {
			get { return gamer; }
			set { 
				gamer = value;
				// Setting a new gamer reparses all its comments and drops any running task.
				Reset();
			}
		}
		/// <summary>
		/// Номер последнего сделанного хода
		/// </summary>
		public int LastCounter {
			get { return lastCounter; }
		}
		/// <summary>
		/// Номер стартовой позиции задачи, которую сейчас проигрывают
		/// </summary>
		public int TaskStartCounter {
			// Throws while no task has been started, because curID is null then.
			get { return (int) startPositions[curID]; }
		}
		/// <summary>
		/// Возвращает true, если задача окончена
		/// </summary>
		public bool Finished {
			get {
				if (! finished)
					return false;
				if (curStartTag != null && curStartTag.OnFinish != null && ! curStartTag.OnFinish.Executed)
					return false;
				return true;
			}
		}
		/// <summary>
		/// Идентификатор текущей задачи
		/// </summary>
		public string CurID {
			get { return curID; }
		}
		/// <summary>
		/// Полный балл за задачу
		/// </summary>
		public int TotalScore {
			get { 
				// -1 marks that no task is loaded.
				if (curStartTag == null)
					return -1;
				return curStartTag.TotalScore; 
			}
		}
		/// <summary>
		/// Балл пользователя
		/// </summary>
		public int Score {
			get {
				// An unfinished task always scores 0.
				if (! Finished)
					return 0;
				double score = TotalScore;
				// Each error multiplies the score by 1 - 1/(1 + asking tags). For example,
				// TotalScore 100, 3 asking tags and 2 errors: penalty 0.25, 100 * 0.75 * 0.75 =
				// 56.25, reported as 56.
				double penalty = 1.0f / (1 + totalAskingTags);
				for (int i = 0; i < totalErrors; i++)
					score *= 1d - penalty;
				// When every attempt was an error, the score is 0 whatever the other numbers are.
				if (totalErrors == totalAttempts)
					score = 0;
				return (int) score;
			}
		}
		/// <summary>
		/// Количество штрафных очков
		/// </summary>
		public int Penalty {
			get { return totalErrors; }
		}
		/// <summary>
		/// Строка с аннотированной записью ходов
		/// </summary>
		public string AnnotatedMoveString {
			get { return annotatedMoveString; }
		}
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		public XMLPlayer() {
			promptManager = new PromptManager();
		}
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		public XMLPlayer(Nota gamer) {
			this.gamer = gamer;
			promptManager = new PromptManager();
			Reset();
		}
		/// <summary>
		/// Начать выполнение задачи
		/// </summary>
		/// <param name="id">Идентификатор задачи</param>
		/// <returns>true, если выполнение успешно запущено</returns>
		public bool StartTask(string id) {
			// Мы не можем начинать задачу, пока не закончили старую
			if (! Finished)
				return false;
			// Ошибка, если id не задан
			if (id == null)
				return false;
			// Ошибка, если задачи с таким id нет
			if (! startPositions.ContainsKey(id))
				return false;
			// Позиция, с которой начинается задача. После установки objectPositioner
			// выполнится команда ToPosition, поэтому его ниже указывать не требуется
			int posCnt = (int) startPositions[id];
			// Начало задачи
			Tag beforeTag = (Tag) beforeTags[posCnt];
			// beforeTags[posCnt] always exists here, because startPositions is filled only from
			// keys of beforeTags.
			curStartTag = beforeTag.Childs.GetTag(TagTypes.Start, id) as StartTag;
			if (curStartTag == null)
				return false;
			// Установки текущей задачи
			curID = id;
			curCounter = posCnt;
			lastCounter = -1;
			// Устанавливаем нулевую позицию
			gamer.GoToPosition(posCnt, false);
			// Общее число ходов для задачи
			totalMoves = gamer.Player;
			// Создаем строку с объявленными ходами
			annotatedMoveString = gamer.AnnotatedMoveString(posCnt, totalMoves, true);
			// Сбрасываем другие значения
			acquiredInfo = null;
			finished = false;
			curBoardMoveMade = false;
			lastErrors = 0;
			totalErrors = 0;
			totalAttempts = 0;
			totalAskingTags = 0;
			curMove = gamer.LnMove();
			promptManager.Clear();
			OnTaskStart(curStartTag.ID, curStartTag.Caption);
			// Сбрасываем флаги "исполненности" у всех тегов, выставленные при предыдущей задаче
			ClearExecutedFlags();
			// Рисуем стартовую позицию
			OnUICommand(UICommands.BoardRedraw, null);
			// Продолжаем выполнение задачи
			Continue();
			// OK!
			return true;
		}
		/// <summary>
		/// Начать выполнение задачи. Будет выполнена задача, стартуя с НАИМЕНЬШЕЙ по счетчику позиции
		/// </summary>
		/// <returns></returns>
		public bool StartTask() {
			// Picks the task whose start position has the lowest counter. If there are no tasks,
			// id stays null and StartTask(null) returns false.
			int minPosCnt = int.MaxValue;
			string id = null;
			foreach (DictionaryEntry entry in startPositions) {
				int posCnt = (int) entry.Value;
				if (posCnt < minPosCnt) {
					minPosCnt = posCnt;
					id = (string) entry.Key;
				}
			}
			return StartTask(id);
		}
		/// <summary>
		/// Объект представляет блок информации
		/// </summary>
		/// <param name="info"></param>
		public void ProvideInfo(UserInfo info) {
			// The answer is kept until an AskingTag takes it through GetInfo, which clears it, so
			// each answer is checked only once.
			acquiredInfo = info;
			Continue();
		}
		/// <summary>
		/// Продолжить выполнение задачи
		/// </summary>
		public void Continue() {
			if (Finished)
				return;
			// Each pass handles one move. ProcessMove returns false when it has to wait for the UI
			// or the user; the next call to Continue or ProvideInfo picks up at curCounter.
			while (! finished) {
				if (! ProcessMove(curCounter))
					return;
				if (finished)
					break;
				// The counter, the move string and curMove move on only after every tag of the
				// move has completed.
				curCounter = gamer.Counter;
				totalMoves++;
				annotatedMoveString = gamer.AnnotatedMoveString(curCounter, totalMoves, false);
				curBoardMoveMade = false;
				curMove = gamer.LnMove();
				promptManager.TimePassed();
			}
			// The task only ends when OnFinish completes; until then Finished stays false and
			// Continue runs it again on each call.
			if (curStartTag.OnFinish != null)
				if (! curStartTag.OnFinish.Execute(this))
					return;
			// Конец выполнения задачи
			OnTaskEnd(curStartTag.ID, curStartTag.Caption);
		}
		/// <summary>
		/// Разобрать комментарии шахматиста и сбросить внутренние настройки
		/// </summary>
		private void Reset() {
			if (gamer == null)
				return;
			ParseGamer();
			// Значения по умолчанию
			curID = null;
			curStartTag = null;
			curCounter = 0;
			acquiredInfo = null;
			// finished is set to true so that Finished allows the first StartTask.
			finished = true;
			curBoardMoveMade = false;
			lastErrors = 0;
			totalErrors = 0;
			totalAttempts = 0;
			totalAskingTags = 0;
			promptManager.Clear();
			OnPlayerReset();
		}
		private void ParseGamer() {
			// Пробегаемся по всем анотациям
			beforeTags = new Hashtable();
			afterTags = new Hashtable();
			startPositions = new Hashtable();
			// Comment type 16 holds tags run after the move and type 17 holds tags run before it.
			// Several comments on one move are merged into one root Tag.
			for (int i = 0; i <= gamer.MaxCounter; i++) {
				// Пробегаемся по всем комментариям для каждого хода
				int cnt = gamer.AntGetCommentCount(i);
				for (int j = 0; j < cnt; j++) {
					int type = gamer.AntGetType(i, j);
					string xmlDoc = gamer.AntGetComment(i, j);
					if (type == 16)
						AddTo(afterTags, i, xmlDoc);
					else if (type == 17)
						AddTo(beforeTags, i, xmlDoc);
				}
			}
			// Заполним startPositions
			foreach (DictionaryEntry entry in beforeTags) {
				// Ключ
				int key = (int) entry.Key;
				// Значение
				Tag value = (Tag) entry.Value;
				// Вытаскиваем все теги Start
				for (int i = 0; i < value.Childs.Count; i++) {
					// Hashtable.Add throws if two start tags share an ID, so task IDs must be
					// unique across the whole game.
					StartTag startTag = value.Childs[i] as StartTag;
					// У корневого тега всегда стартует какая-то задача, остальные - не всегда
					if (startTag == null)
						continue;
					// Заносим в startPositions
					startPositions.Add(startTag.ID, key);
				}
			}
		}
		/// <summary>
		/// Создает новый объект на основе строки, содержащей XML-документ и заносит его в HashTable
		/// </summary>
		/// <param name="table"></param>
		/// <param name="key"></param>
		/// <param name="xmlDoc"></param>
		private void AddTo(Hashtable table, int key, string xmlDoc) {
			Tag value;
			if (table.ContainsKey(key))
				value = (Tag) table[key];
			else {
				// Each move counter gets one root Tag whose Childs collect the elements of every
				// comment on that move.
				table.Add(key, value = new Tag());
			}
			// Удаляем все ненужные нам элементы из строки
			xmlDoc = xmlDoc.TrimStart("\n\t".ToCharArray()).TrimEnd("\n\t".ToCharArray());
			// Открываем поток для работы с ответом
			System.IO.MemoryStream responseStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlDoc));
			// Сам XML-документ
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With no resolver, the document cannot load any external DTD or entity.
			doc.XmlResolver = null;
			try {
				doc.Load(responseStream);
				// Обрабатываем полученный XML-документ
				System.Xml.XmlNodeList nodes = doc.GetElementsByTagName("*");
				foreach (System.Xml.XmlNode node in nodes) {
					// Получаем соответствующий тег
					Tag tag = Tag.FromNode(node);
					// Добавляем тег в список
					value.Childs.Add(tag);
				}
			}
			catch {
			}
			finally {
				responseStream.Close();
			}
		}
		/// <summary>
		/// Сбрасывается флаг исполнения <see cref="Tag.Executed"/> у всех тегов
		/// </summary>
		private void ClearExecutedFlags() {
			foreach (DictionaryEntry entry in beforeTags) {
				Tag list = (Tag) entry.Value;
				list.ClearExecuted();
			}
			foreach (DictionaryEntry entry in afterTags) {
				Tag list = (Tag) entry.Value;
				list.ClearExecuted();
			}
		}
		/// <summary>
		/// Обработать комментарии к текущему ходу и сделать ход на доске
		/// </summary>
		private bool ProcessMove(int cnt) {
			// Теги, выполняемые до и после хода
			Tag beforeTag = null;
			// A counter may have no before-tags or no after-tags.
			if (beforeTags.ContainsKey(cnt))
				beforeTag = (Tag) beforeTags[cnt];
			Tag afterTag = null;
			if (afterTags.ContainsKey(cnt))
				afterTag = (Tag) afterTags[cnt];
			// Комментарии начала хода
			if (beforeTag != null)
				if (! beforeTag.Execute(this))
					// Выполнение задачи остановлено
					return finished;
			// Делаем ход
			if (! curBoardMoveMade) {
				// Показываем ход
				OnUICommand(UICommands.AnimateMove, gamer.LnMove());
				// Запоминаем начало хода
				lastCounter = gamer.Counter;
				// Переходим на следующий ход
				gamer.LnGotoAB(gamer.LnCur + 1, false);
				// Показатель того, что на доске ход был уже сделан
				curBoardMoveMade = true;
				// Stops Continue until the UI calls it again after the animation.
				return false;
			}
			// Активная задача - подождать хода пользователя
			if (curStartTag.OnMove != null)
				if (! curStartTag.OnMove.Execute(this))
					return finished;
			// Комментарии в конце хода
			if (afterTag != null)
				if (! afterTag.Execute(this))
					return finished;
			// Сбрасываем состояние бловка оперделяющего СЛЕДУЮЩИЙ ход
			if (curStartTag.OnMove != null)
				curStartTag.OnMove.ClearExecuted();
			// Если больше ходов нет, задача заверешена
			if (gamer.LnCur == gamer.LnTotal + 1)
				finished = true;
			// OK!
			return true;
		}
		/// <summary>
		/// Вызывает событие PlayerReset
		/// </summary>
		protected virtual void OnPlayerReset() {
			if (PlayerReset != null)
				PlayerReset(this, EventArgs.Empty);
		}
		/// <summary>
		/// Вызывает события TaskStart
		/// </summary>
		/// <param name="id"></param>
		protected virtual void OnTaskStart(string id, string caption) {
			if (TaskStart != null)
				TaskStart(this, new TaskStatusEventArgs(id, caption));
		}
		/// <summary>
		/// Вызывает события TaskEnd
		/// </summary>
		/// <param name="id"></param>
		protected virtual void OnTaskEnd(string id, string caption) {
			if (TaskEnd != null)
				TaskEnd(this, new TaskStatusEventArgs(id, caption));
		}
		/// <summary>
		/// Вызывает события UICommand
		/// </summary>
		/// <param name="command"></param>
		/// <param name="data"></param>
		internal virtual void OnUICommand(UICommands command, object data) {
			if (UICommand != null)
			{
				// Whatever is passed for BoardRedraw is replaced with Rules built from the current
				// gamer position.
				if (command == UICommands.BoardRedraw)
					data = new Rules(gamer);
				UIEventArgs p = new UIEventArgs(command, data);
				UICommand(this, p);
			}
		}
		/// <summary>
		/// Вызывает события AskUser
		/// </summary>
		/// <param name="tag"></param>
		internal virtual void OnAskUser(Tag tag) {
			EventArgs p;
			switch (tag.Type) {
				case TagTypes.Question :
					// Cтруктурированный аргумент для события
					QuestionEventArgs questionP = new QuestionEventArgs();
					// A Question-type tag must be a QuestionTag whose children are all AnswerTags,
					// otherwise the casts below throw.
					QuestionTag qtag = tag as QuestionTag;
					questionP.Kind = qtag.Kind;
					questionP.Text = qtag.Text;
					questionP.Answers = new String[qtag.Childs.Count];
					for (int i = 0; i < qtag.Childs.Count; i++)
						questionP.Answers[i] = ((AnswerTag) qtag.Childs[i]).Value;
					p = questionP;
					break;
				case TagTypes.MoveKind :
					p = new MoveEventArgs();
					break;
				default :
					// Other tag types raise no event.
					return;
			}
			if (AskUser != null)
				AskUser(this, p);
		}
		/// <summary>
		/// Быстрый доступ к переменной <see cref="acquiredInfo"/> с ее последующим сбросом
		/// </summary>
		/// <returns></returns>
		internal UserInfo GetInfo() {
			UserInfo temp = acquiredInfo;
			acquiredInfo = null;
			return temp;
		}
	}
}
