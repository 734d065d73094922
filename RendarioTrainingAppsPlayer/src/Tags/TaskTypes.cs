namespace Rendario.TrainingApps.Player.Tags
{
	///
	/// Types of tasks
	///
	public enum TaskTypes
	{				
		/// tasks to study
		Theory,			
		/// tasks to check knowledge					
		Practice		
	}
}
