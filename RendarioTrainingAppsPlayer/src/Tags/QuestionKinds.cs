/*
 * Lists the two question kinds, Edit and Select.
 */
namespace Rendario.TrainingApps.Player.Tags
{
	public enum QuestionKinds 
	{ 
		Edit, 
		Select 
	}
}
