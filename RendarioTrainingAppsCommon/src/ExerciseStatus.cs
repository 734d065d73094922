namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Структура для хранения информации о прорешанности задания (упражнения).
	/// </summary>
	public struct ExerciseStatus
	{
		/// <summary>
        /// Процент успеха.
        /// </summary>
		public short Score;

		/// <summary>
        /// Число успешных вопросов.
        /// </summary>
        public short Total;
        
        /// <summary>
        /// Затраченное время.
        /// </summary>
        public short Time;
        
        /// <summary>
        /// Штрафное время.
        /// </summary>
		public short Penalty;
	}

}
