namespace Rendario.TrainingApps.Common
{   
    /// <summary>
    /// Режим выполнения задания.
    /// </summary>
    public enum TaskMode
    {
        /// <summary>
        /// Тренировка.
        /// </summary>
        Practice,
        /// <summary>
        /// Теория.
        /// </summary>
        Theory,
        /// <summary>
        /// Тест.
        /// </summary>
        Test
    };
}
