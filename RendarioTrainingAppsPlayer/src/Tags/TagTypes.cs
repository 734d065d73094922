/*
 * Identifies each tag kind; tag constructors pass it to the Tag base.
 */
namespace Rendario.TrainingApps.Player.Tags
{
	internal enum TagTypes
	{ 
		Undefined,
		Start, 
		OnStart, 
		OnMove,
		OnFinish,
		Finish, 
		MoveKind,
		Question,
		Answer,
		PromptPattern,
		PromptData,
		Prompt,
		PromptItem
	}
}
