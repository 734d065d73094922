namespace Rendario.TrainingApps.Common
{
    /// <summary>
    /// Размер доски.
    /// </summary>
    public enum BoardSize
    {
        /// <summary>
        /// Малая доска.
        /// </summary>
        Small, 
        /// <summary>
        /// Средняя доска.
        /// </summary>
        Medium, 
        /// <summary>
        /// Большая доска.
        /// </summary>
        Large
    };
}
