namespace Rendario.TrainingApps.Player.Tags {
	using System;
	/// <summary>
	/// Задачи движка шахматной анотации
	/// </summary>
	class Tag {
		/// <summary>
		/// Тип тега
		/// </summary>
		private TagTypes type;
		/// <summary>
		/// Возвращает true, если данный тег был успешно выполнен
		/// </summary>
		public bool Executed;
		/// <summary>
		/// Идентификатор текущего задания
		/// </summary>
		public string ID;
		/// <summary>
		/// Вложенные теги
		/// </summary>
		public TagList Childs;
		/// <summary>
		/// Тип тега
		/// </summary>
		public TagTypes Type {
			get { return type; }
		}
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		public Tag() : this(TagTypes.Undefined) {}
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		/// <param name="type"></param>
		public Tag(TagTypes type) {
			Childs = new TagList();
			// SetDefaults runs before the type is assigned, because the base SetDefaults sets the
			// type to Undefined. A derived SetDefaults runs here, before the derived constructor
			// reads the attributes.
			SetDefaults();
			this.type = type;
		}
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		/// <param name="type"></param>
		/// <param name="node"></param>
		public Tag(TagTypes type, System.Xml.XmlNode node) : this(type) {
			if (node == null)
				return;
			// Child nodes include text and comment nodes, and each one becomes an Undefined tag.
			System.Xml.XmlNodeList nodes = node.ChildNodes;
			foreach (System.Xml.XmlNode el in nodes)
				Childs.Add(FromNode(el));
		}
		/// <summary>
		/// Устанавливает значения по умолчанию
		/// </summary>
		protected virtual void SetDefaults() {
			type = TagTypes.Undefined;
			ID = null;
		}
		/// <summary>
		/// Проверить совпадают ли идентификаторы задачи
		/// </summary>
		/// <param name="player"></param>
		/// <returns></returns>
		protected bool CheckID(XMLPlayer player) {
			// A tag with no ID belongs to every task.
			if (ID == null)
				return true;
			// A tag for another task is marked as done, so it never blocks the current one.
			return ID == player.CurID;
		}
		/// <summary>
		/// Выполнение тега
		/// </summary>
		/// <param name="player"></param>
		/// <returns>True, если команда выполнена успешно или выполнение не требуется для дочерних тегов</returns>
		public virtual bool Execute(XMLPlayer player) {
			// Если тег успешно закончен
			if (Executed)
				return true;
			// Если не совпадают идентификаторы задач
			if (! CheckID(player)) {
				Executed = true;
				return Executed;
			}
			// Executed is set only when every child has finished; a child that is still waiting
			// makes the tag run again next time.
			Executed = Childs.ExecuteList(player);
			return Executed;
		}
		/// <summary>
		/// Сбрасывает состояние флагов "Исполнен" у всех дочерних командных блоков
		/// </summary>
		public virtual void ClearExecuted() {
			Executed = false;
			for (int i = 0; i < Childs.Count; i++)
				Childs[i].ClearExecuted();
		}
		/// <summary>
		/// Создает объект с соответствующим типом из XML-документа
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static Tag FromNode(System.Xml.XmlNode node) {
			if (node == null)
				return null;
			// Element names are matched without regard to case. Unknown names become plain
			// container tags, so their children still run.
			switch (node.Name.ToLower()) {
				case "start" :
					return new StartTag(node);
				case "onstart" :
					return new OnStartTag(node);
				case "onmove" :
					return new OnMoveTag(node);
				case "onfinish" :
					return new OnFinishTag(node);
				case "finish" :
					return new FinishTag(node);
				case "movekind" :
					return new MoveKindTag(node);
				case "question" :
					return new QuestionTag(node);
				case "answer" :
					return new AnswerTag(node);
				case "promptpattern" :
					return new PromptPatternTag(node);
				case "promptdata" :
					return new PromptDataTag(node);
				case "prompt" :
					return new PromptTag(node);
				case "promptitem" :
					return new PromptItemTag(node);
				default :
					return new Tag(TagTypes.Undefined, node);
			}
		}
		/// <summary>
		/// Преобразовать аттрибуты узла в таблицу
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static System.Collections.Hashtable GetAttributes(System.Xml.XmlNode node) {
			if (node == null)
				return null;
			System.Collections.Hashtable table = new System.Collections.Hashtable();
			System.Xml.XmlAttributeCollection attributes = node.Attributes;
			foreach (System.Xml.XmlAttribute attr in attributes) 
				table.Add(attr.Name.ToLower(), attr.Value);
			return table;
		}
	}
}
