namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// None is the default when a tag gives no or an unknown kind.
	/// </summary>
	public enum PromptItemKinds
	{ 
		None, 
		Markers,
		Blink,
		ForceMove
	}
}
