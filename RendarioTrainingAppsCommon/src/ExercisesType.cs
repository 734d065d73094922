namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Тип набор заданий.
	/// </summary>
	public enum ExercisesType
	{
		/// <summary>
		/// Новые задания.
		/// </summary>
		New,
		
		/// <summary>
		/// Все задания.
		/// </summary>
		All,
		
		/// <summary>
		/// Проигранные задания.
		/// </summary>
		Erroneous
	}
}
