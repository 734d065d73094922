/*
 * Declares the delegate signature for task status events with TaskStatusEventArgs.
 */
namespace Rendario.TrainingApps.Player
{
	public delegate void TaskStatusEventHandler(object sender, TaskStatusEventArgs e);
}
