namespace Rendario.TrainingApps.Player.Tags {
	using System;
	using System.Collections;
	/// <summary>
	/// Расширенный вариант ArrayList - только работает с объектами типа Tag
	/// </summary>
	class TagList {
		/// <summary>
		/// Список тегов
		/// </summary>
		private ArrayList tags;
		/// <summary>
		/// Создает новый экземпляр класса
		/// </summary>
		public TagList() {
			tags = new ArrayList();
		}
		/// <summary>
		/// Количество тегов в списке
		/// </summary>
		public int Count {
			get { return tags.Count; }
		}
		/// <summary>
		/// Возвращает тег по указанному индексу или устанавливает новый тег по указанному индексу
		/// </summary>
		/// <param name="index">Положительный индекс, начиная с 0</param>
		/// <returns>Тег Tag</returns>
		public Tag this[int index] {
			get { return (Tag) tags[index]; }
			set { tags[index] = value; }
		}
		/// <summary>
		/// Добавляет новый тег в список
		/// </summary>
		/// <param name="tag"></param>
		public void Add(Tag tag) {
			tags.Add(tag);
		}
		/// <summary>
		/// Преобразование в массив тегов
		/// </summary>
		/// <returns></returns>
		public Tag[] ToArray() {
			return (Tag[]) tags.ToArray(typeof(Tag));
		}
		/// <summary>
		/// Выполняет все теги, хранящиеся в списке
		/// </summary>
		/// <param name="player"></param>
		/// <returns>false, если выполнение хотя бы одного тега закончилось неудачей</returns>
		public bool ExecuteList(XMLPlayer player) {
			// Runs the tags in order and stops at the first one that has not finished. Tags
			// already run stay Executed, so the next call goes on from the one that stopped.
			foreach (Tag tag in tags)
				if (! tag.Execute(player))
					return false;
			return true;
		}
		/// <summary>
		/// Ищет тег определенного типа
		/// </summary>
		/// <param name="type"></param>
		/// <returns>Тег определенного типа или null, если такого нет</returns>
		public Tag GetTag(TagTypes type) {
			// Returns the first match in list order and null if none matches.
			foreach (Tag q in tags)
				if (q.Type == type)
					return q;
			return null;
		}
		/// <summary>
		/// Ищет тег определенного типа и с определенным идентификатором
		/// </summary>
		/// <param name="type"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public Tag GetTag(TagTypes type, string id) {
			// A null id only matches tags whose ID is also null.
			foreach (Tag q in tags)
				if (q.Type == type && q.ID == id)
					return q;
			return null;
		}
	}
}
