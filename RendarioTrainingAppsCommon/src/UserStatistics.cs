/*
 * Holds a user's per-exercise results as one array per course, sized from the content manager,
 * with each Score starting at -1 until a result is stored. LoadFrom and SaveTo stream the four
 * fields of each exercise, course by course, with no counts, so saved data only reads back against
 * the same course and exercise counts.
 */
using System.IO;
using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
	public class UserStatistics : IUserData
	{
		public UserStatistics( ContentManager contentManager )
		{
			// create statistics array
			int count = contentManager.CourseCount;
			Statistics = new ExerciseStatus[ count ][];

			for( int i = 0; i < count; i++ )
			{
				// calculate total number of exercises
				int numEx = contentManager.GetCourse( i ).TotalExercises;

				// create chapter array
				Statistics[ i ] = new ExerciseStatus[ numEx ];

				// fill it with default values
				for( int j = 0; j < numEx; j++ )
					Statistics[i][j].Score = -1;
			}
		}
		public int CoursesCount
		{
			get { return Statistics.GetLength( 0 ); }
		}
		#region IUserData Members
		public void LoadFrom( System.IO.BinaryReader br )
		{
			// Fills the existing shape in the same order that SaveTo writes.
			int courses = CoursesCount;

			for( int i = 0; i < courses; i++ )
			{
				for( int j = 0; j < Statistics[i].Length; j++ )
				{
					ExerciseStatus es;
					es.Score   = br.ReadInt16();
					es.Total   = br.ReadInt16();
					es.Time    = br.ReadInt16();
					es.Penalty = br.ReadInt16();

					Statistics[i][j] = es;
				}
			}
		}
		public void SaveTo( System.IO.BinaryWriter bw )
		{
			int courses = CoursesCount;

			for( int i = 0; i < courses; i++ )
			{
				for( int j = 0; j < Statistics[i].Length; j++ )
				{
					ExerciseStatus es = Statistics[i][j];
					bw.Write( es.Score   );
					bw.Write( es.Total   );
					bw.Write( es.Time    );
					bw.Write( es.Penalty );
				}
			}
		}

		#endregion

		public ExerciseStatus[][] Statistics;
	}
}
