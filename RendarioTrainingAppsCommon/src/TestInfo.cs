namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Интерфейс для передачи данных между Main и TestPage
	/// </summary>
	public class TaskInfo
	{
        // Включенные упражнения
        public int[] ExerciseSubset;
        // для обратнойсовместимости
        public int Length { get { return ExerciseSubset.Length; } }
	}

    public class TestInfo : TaskInfo
    {
        public string ThemeName;
        public ExercisesType ExercisesType;
    }

    public class PracticeInfo : TaskInfo
    {
    }

    /// <summary>
    /// The difficulty range taken from the filter form, with both bounds included.
    /// </summary>
    public class FilterInfo
    {
        public ExercisesType ExercisesType;
        public short MinDifficulty;
        public short MaxDifficulty;
    }
}
