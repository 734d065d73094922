/*
 * Declares the two move kinds, Important and Alter.
 */
namespace Rendario.TrainingApps.Player.Tags
{
	public enum MoveKinds
	{ 
		Important, 
		Alter
	}
}
