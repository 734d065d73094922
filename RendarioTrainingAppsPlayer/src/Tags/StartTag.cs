namespace Rendario.TrainingApps.Player.Tags {
	using System;
	/// <summary>
	/// Начало определенной задачи
	/// </summary>
	class StartTag : Tag {
		public TaskTypes TaskType;
		public TaskTime Time;
		public string Caption;
		public int TotalScore;
		public OnStartTag OnStart;
		public OnMoveTag OnMove;
		public OnFinishTag OnFinish;
		public StartTag() : base(TagTypes.Start) {}
		public StartTag(System.Xml.XmlNode node) : base(TagTypes.Start, node) {
			System.Collections.Hashtable attr = GetAttributes(node);
			if (attr == null)
				return;
			if (attr.ContainsKey("id"))
				ID = (string) attr["id"];
			if (attr.ContainsKey("tasktype")) {
				string tt = ((string) attr["tasktype"]).ToLower();
				if (tt == "practice")
					TaskType = TaskTypes.Practice;
				else if (tt == "theory")
					TaskType = TaskTypes.Theory;
			}
			// The time text is parsed by TaskTime.
			if (attr.ContainsKey("time"))
				Time = new TaskTime((string) attr["time"]);
			if (attr.ContainsKey("caption"))
				Caption = (string) attr["caption"];
			// This is the maximum score before the error penalty.
			if (attr.ContainsKey("totalscore"))
				TotalScore = Convert.ToInt32((string) attr["totalscore"]);
			// Only the first handler of each kind is used; the child list is already built by the
			// base constructor.
			OnStart = Childs.GetTag(TagTypes.OnStart) as OnStartTag;
			OnMove = Childs.GetTag(TagTypes.OnMove) as OnMoveTag;
			OnFinish = Childs.GetTag(TagTypes.OnFinish) as OnFinishTag;
		}
		/// <summary>
		/// Устанавливает значения по умолчанию
		/// </summary>
		protected override void SetDefaults() {
			TaskType = TaskTypes.Practice;
			Time = null;
			Caption = null;
			TotalScore = 0;
			base.SetDefaults();
		}
		/// <summary>
		/// Выполнение задачи до тех пор, пока она не будет закончена
		/// </summary>
		/// <param name="player"></param>
		/// <returns></returns>
		public override bool Execute(XMLPlayer player) {
			// Если тег успешно закончен
			if (Executed)
				return true;
			// Если не совпадают идентификаторы задач
			if (! CheckID(player)) {
				Executed = true;
				return Executed;
			}
			// Если есть обработчик OnStart
			if (OnStart != null)
				if (! OnStart.Execute(player))
					return false;
			// OK
			Executed = true;
			return Executed;
		}
	}
}
