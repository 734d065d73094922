namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for TimeTypes.
	/// </summary>
	public enum TimeTypes
	{
		SingleTime,
		AllTime
	}
}
