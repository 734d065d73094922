/*
 * Declares the UI event delegate and the UI commands, from board redraw to showing the right
 * answer.
 */
namespace Rendario.TrainingApps.Player
{
	public delegate void UIEventHandler(object sender, UIEventArgs e);

	public enum UICommands
	{
		BoardRedraw,
		AnimateMove,
		Right,
		Wrong,
		ShowPrompt,
		HidePrompts,
		ShowRightAnswer
	}
}
