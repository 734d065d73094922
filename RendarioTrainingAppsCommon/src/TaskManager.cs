using System.Collections;
using System.Windows.Forms;
using Rendario.Chess.Gamer;

namespace Rendario.TrainingApps.Common
{
    /// <summary>
    /// Provides shared task management functionality for different apps.
    /// </summary>
    public class TaskManager
    {
        private ContentManager contentManager;
        private AccountManager accountManager;

        private int[] exerciseSubset;
        private int activeExerciseIndex;
        private TaskMode taskMode;
        private FilterInfo filter;
        private TestInfo testInfo;

        /// <summary>
        /// Information about current test
        /// </summary>
        public TestInfo TestInfo
        {
            get { return testInfo; }
        }

        public FilterInfo Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /// <summary>
        /// Gets or sets the content manager. Setting the same value as the
        /// current one does nothing.
        /// </summary>
        public ContentManager ContentManager
        {
            get { return contentManager; }
            set
            {
                if (contentManager != value)
                {
                    contentManager = value;
                }
            }
        }

        /// <summary>
        /// Gets index of an active exercise. Returns -1 if there is no active exercise.
        /// </summary>
        public int ActiveExercise
        {
            get
            {
                // In theory and practice modes the subset maps a position to an exercise number,
                // so this is an exercise number and not a position. Before the first Start call
                // the subset is null and -1 is returned.
                return exerciseSubset == null ? -1 : exerciseSubset[activeExerciseIndex];
            }
        }

        /// <summary>
        /// Gets the index of the current task in a subset
        /// </summary>
        public int ActiveExerciseIndex
        {
            get { return activeExerciseIndex; }
        }

        public TreeNode ActiveNode
        {
            get
            {
                // This indexes TheoryData or PracticeData by ActiveExercise, so it needs a started
                // task; with no subset ActiveExercise is -1 and the lookup runs out of range.
                return taskMode == TaskMode.Theory ? contentManager.ActiveCourse.TheoryData[ActiveExercise].TreeNode :
                    contentManager.ActiveCourse.PracticeData[ActiveExercise].TreeNode;
            }
        }

        public int ActiveExerciseBaseIndex
        {
            get
            {
                return taskMode == TaskMode.Theory ? contentManager.ActiveCourse.TheoryData[ActiveExercise].BaseIndex :
                    contentManager.ActiveCourse.PracticeData[ActiveExercise].BaseIndex;
            }
        }

        public TaskMode TaskMode
        {
            get
            {
                return taskMode;
            }
        }

        /// <summary>
        /// Creates an instance of a class using specofied content manager
        /// and account manager.
        /// </summary>
        /// <param name="contentManager">Object that manages content</param>
        /// <param name="accountManager">Object that manages user accounts</param>
        public TaskManager(ContentManager contentManager, AccountManager accountManager)
        {
            this.contentManager = contentManager;
            this.accountManager = accountManager;

            this.filter = null;
            this.taskMode = TaskMode.Practice;
        }

        /// <summary>
        /// Reads active exercise data from a database
        /// </summary>
        /// <returns>Exercise data as Nota</returns>
        public Nota ReadActiveExercise()
        {
            return contentManager.ActiveCourse.Base.Read(ActiveExerciseBaseIndex);
        }

        /// <summary>
        /// Moves forward one exercise. 
        /// </summary>
        public void NextExercise()
        {
            // Both methods stop at the ends of the subset and never wrap around, so calling them
            // at the last or first exercise does nothing.
            if (activeExerciseIndex >= exerciseSubset.Length - 1) return;
            activeExerciseIndex++;
        }

        /// <summary>
        /// Moves backward one exercise. 
        /// </summary>
        public void PrevExercise()
        {
            if (activeExerciseIndex <= 0) return;
            activeExerciseIndex--;
        }

        /// <summary>
        /// Determines whether active exercise is the last one exercise in subset.
        /// </summary>
        /// <returns>True if it is last exercise, false otherwise</returns>
        public bool IsLastExercise()
        {
            // On an empty subset this compares the position with -1, so it is false while the
            // position stays at 0.
            return activeExerciseIndex == exerciseSubset.Length - 1;
        }

        /// <summary>
        /// Determines whether active exercise is the first one in subset.
        /// </summary>
        /// <returns>True if it is first exercise, false otherwise</returns>
        public bool IsFirstExercise()
        {
            return activeExerciseIndex == 0;
        }

        /// <summary>
        /// Starts practice mode with specified node.
        /// </summary>
        /// <param name="node">Node to start with</param>
        /// <returns>True if started successfully, false otherwise</returns>
        public bool StartPractice(int courseIndex, TreeNode node)
        {
            int firstExercise = -1;
            if (node.Tag is ThemeTag)
            {
                firstExercise = ((ThemeTag)node.Tag).FirstExercise;
            }
            else if (node.Tag is ExerciseTag)
            {
                firstExercise = ((ExerciseTag)node.Tag).ExerciseNumber;
            }

            if (firstExercise < 0)
            {
                return false;
            }

            // The demo lock is read from the colour of the navigator node, so an exercise counts
            // as locked only when its node is painted with the not-available colour.
            if (contentManager.GetCourse(courseIndex).PracticeData[firstExercise].TreeNode.ForeColor == NavigatorVirtualForm.color_NonAvailable)
            {
                MessageBox.Show("Sorry, this exercise is not available in demo version.");
                return false;
            }

            int[] subset = GetFilteredSubset(courseIndex);
            // Ascending order holds because the subset is built by walking exercise numbers
            // upward, so a binary search applies. When the start exercise was filtered out, the
            // complement of the result is the next higher exercise that passed; if none is left,
            // practice does not start.
            int index = System.Array.BinarySearch(subset, firstExercise);
            if (index < 0)
            {
                // With subset [2, 5, 9] and firstExercise 4, BinarySearch returns -2, so ~(-2) = 1
                // and practice opens on exercise 5.
                index = ~index;
                if (index == subset.Length) return false;
            }

            // Nothing is changed until every check above has passed, so a refused start leaves the
            // previous mode, subset and position untouched.
            contentManager.ActiveCourseIndex = courseIndex;
            taskMode = TaskMode.Practice;
            exerciseSubset = subset;
            activeExerciseIndex = index;
            return true;
        }

        /// <summary>
        /// Starts theory mode with specified node.
        /// </summary>
        /// <param name="node">Node to start with</param>
        /// <returns>True if started successfully, false otherwise</returns>
        public bool StartTheory(int courseIndex, TreeNode node)
        {
            int firstExercise = -1;
            if (node.Tag is ThemeTag)
            {
                firstExercise = ((ThemeTag)node.Tag).FirstExample;
            }
            else if (node.Tag is ExampleTag)
            {
                firstExercise = ((ExampleTag)node.Tag).ExampleNumber;
            }

            if (firstExercise < 0)
            {
                return false;
            }

            if (contentManager.GetCourse(courseIndex).TheoryData[firstExercise].TreeNode.ForeColor == NavigatorVirtualForm.color_NonAvailable)
            {
                MessageBox.Show("Sorry, this example is not available in demo version.");
                return false;
            }

            contentManager.ActiveCourseIndex = courseIndex;
            taskMode = TaskMode.Theory;
            // Theory always walks every example of the course in order, so position and example
            // number coincide. That is why activeExerciseIndex can be set straight to
            // firstExercise.
            exerciseSubset = CreateIdentityArray(0, contentManager.ActiveCourse.TotalExamples);
            activeExerciseIndex = firstExercise;
            return true;
        }

        /// <summary>
        /// Starts test mode with specified test information.
        /// </summary>
        /// <param name="info">Test to start</param>
        public void StartTest(int courseIndex, TestInfo info)
        {
            contentManager.ActiveCourseIndex = courseIndex;
            taskMode = TaskMode.Test;
            // The test supplies its own subset, so no demo-lock check or filter is applied here,
            // and the test always begins at its first entry.
            exerciseSubset = info.ExerciseSubset;
            activeExerciseIndex = 0;
            testInfo = info;
        }

        /// <summary>
        /// Creates array in which element's index is equal to element's value but shifted by
        /// specified integer
        /// </summary>
        /// <param name="start">Value of the first element</param>
        /// <param name="size">The size of array to create</param>
        /// <returns>Array of integers that represent an identity function</returns>
        private static int[] CreateIdentityArray(int start, int size)
        {
            int[] array = new int[size];
            for (int i = 0; i < size; ++i)
            {
                array[i] = start + i;
            }

            return array;
        }

        /// <summary>
        /// Extracts subset of exercises from [firstExercise, totalExercises) set using filter.
        /// </summary>
        /// <param name="firstExercise">First exercise of the range</param>
        /// <param name="totalExercises">End of the range (exclusive)</param>
        /// <returns>Indices of exercises that pass the filter</returns>
        private int[] GetFilteredSubset(int courseIndex, int firstExercise, int totalExercises)
        {
            // Gets the course
            Course course = contentManager.GetCourse(courseIndex);

            // if no filtering required, just fill array with sequential numbers
            if (filter == null)
            {
                // With start 3 and size 4 this would give [3, 4, 5, 6]. The second argument is a
                // count and not an end index, so the result matches the range only when
                // firstExercise is 0, which is the only value the overload below passes.
                return CreateIdentityArray(firstExercise, totalExercises);
            }

            // reference to an array of exercise statuses
            ExerciseStatus[] status = accountManager.ActiveUserStats.Statistics[courseIndex];

            // array list to store matches
            ArrayList list = new ArrayList();

            // Because i rises on every pass, the list comes out in ascending order, which
            // StartPractice's binary search needs.
            for (int i = firstExercise; i < totalExercises; ++i)
            {
                // filter by difficulty
                int difficulty = course.PracticeData[i].Difficulty;
                // The difficulty bounds are inclusive at both ends.
                if (!(difficulty >= filter.MinDifficulty && difficulty <= filter.MaxDifficulty))
                    continue;

                // filter by type
                switch (filter.ExercisesType)
                {
                    case Common.ExercisesType.All:
                        list.Add(i);
                        break;
                    case Common.ExercisesType.New:
                        // A score of -1 marks an exercise as never attempted.
                        if (status[i].Score != -1) continue;
                        list.Add(i);
                        break;
                    case Common.ExercisesType.Erroneous:
                        // An exercise counts as erroneous only when it was attempted, meaning a
                        // score of 0 or more, and at least one penalty was recorded.
                        if (!(status[i].Score >= 0 && status[i].Penalty > 0)) continue;
                        list.Add(i);
                        break;
                }
            }
            // If no exercise passes the filter the array is empty, and StartPractice then refuses
            // to start.
            return (int[]) list.ToArray(typeof (int));
        }

         private int[] GetFilteredSubset(int courseIndex)
         {
            return GetFilteredSubset(courseIndex, 0, contentManager.GetCourse(courseIndex).TotalExercises);
         }


        /// <summary>
        /// Saves status of the active exercise to a database for curret user
        /// </summary>
        /// <param name="status">Status to save</param>
        public void SaveActiveExerciseStatus(ExerciseStatus status)
        {
            // The active course and the active exercise number, not the position within the
            // subset, identify the record being written.
            accountManager.SaveExerciseStatus(null, contentManager.ActiveCourseIndex, ActiveExercise, status);
        }

        /// <summary>
        /// This is for test mode only.
        /// Checks whether the last exercise in set is current.
        /// </summary>
        /// <returns>True if the last exercise is current, false otherwise</returns>
        public bool TestEnded()
        {
            // This is the same check as IsLastExercise. It is true on the last item of the set,
            // before that item has been answered.
            return activeExerciseIndex == exerciseSubset.Length - 1;
        }
    }
}
