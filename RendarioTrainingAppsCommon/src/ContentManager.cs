/*
 * Loads training courses: each course is a tab-indented text outline parsed into a TreeNode tree
 * whose leaf lines point at games in a chess base, plus flat arrays of those game numbers for
 * examples and exercises. AddBase opens a base through BaseWrapper, parses each course file with
 * AddCourse, and only then links the course to that base; it can also load per-exercise
 * difficulties from a binary file. Every BaseWrapper made by one ContentManager shares its single
 * Nota object, so each Read replaces the game last read from any base. DumpCourseDifficulties
 * writes files in the same one-Int16-per-exercise layout that AddCourse reads.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using Rendario.TrainingApps.Player;
using Rendario.Chess.Gamer;

namespace Rendario.TrainingApps.Common
{
	public class Entry
	{
		/// <summary>
		/// Record number passed to BaseWrapper.Read to load this entry's game.
		/// </summary>
		public int BaseIndex;
		/// <summary>
		/// The outline node created for this entry in AddCourse.
		/// </summary>
		public TreeNode TreeNode;
	}

	public class TheoryEntry : Entry
	{}
	public class PracticeEntry : Entry
	{
		/// <summary>
		/// Stays 0 unless a difficulty file is loaded, which supplies one Int16 per exercise in
		/// course order.
		/// </summary>
		public short Difficulty;
	}
	
	/// <summary>
	/// Attached to theme nodes. First* are indexes into Course.PracticeData or TheoryData of the
	/// first item anywhere below the node, and Total* count all such items at any depth.
	/// Descendants come from consecutive outline lines, so a theme's items form one contiguous
	/// index range.
	/// </summary>
	public class ThemeTag
	{
		public int FirstExample;
		public int TotalExamples;
		public int FirstExercise;
		public int TotalExercises;

		public ThemeTag ()
		{
			// -1 means no item of that kind below this theme yet; AddCourse sets it when the first
			// one is added.
			FirstExample = -1;
			FirstExercise = -1;
			TotalExamples = 0;
			TotalExercises = 0;
		}
	}
	public class ExampleTag
	{
		/// <summary>
		/// Position in Course.TheoryData, not the base record number.
		/// </summary>
		public int ExampleNumber;
		public ExampleTag (int n)
		{
			ExampleNumber = n;
		}
	}
	public class ExerciseTag
	{
		/// <summary>
		/// Position in Course.PracticeData, not the base record number.
		/// </summary>
		public int ExerciseNumber;
		public ExerciseTag (int n)
		{
			ExerciseNumber = n;
		}
	}

	public class Course
	{
		public BaseWrapper Base;
		public string Name;
		public TreeNode Root;
		public TheoryEntry[] TheoryData;
		public PracticeEntry[] PracticeData;

		//---------------------

		public int TotalExercises
		{
			get
			{
				if (PracticeData == null)
					return 0;
				return PracticeData.Length;
			}
		}
		public int TotalExamples
		{
			get
			{
				if (TheoryData == null)
					return 0;
				return TheoryData.Length;
			}
		}

		/// <summary>
		/// Example: difficulties 3, -1, 7 give 7 here and -1 from MinDifficulty; a course with no
		/// exercises gives 0 for both.
		/// </summary>
		public short MaxDifficulty
		{
			get
			{
				if (TotalExercises == 0)
					return 0;
				short ret = Int16.MinValue;
				for (int i=0; i<TotalExercises; i++)
					if (PracticeData[i].Difficulty > ret)
						ret = PracticeData[i].Difficulty;
				return ret;
			}
		}
		public short MinDifficulty
		{
			get
			{
				if (TotalExercises == 0)
					return 0;
				short ret = Int16.MaxValue;
				for (int i=0; i<TotalExercises; i++)
					if (PracticeData[i].Difficulty < ret)
						ret = PracticeData[i].Difficulty;
				return ret;
			}
		}
	
	}

	//-----------------------------------
	public class BaseWrapper
	{
		Rendario.Chess.CADB.Base cbase;
		Rendario.Chess.CADB.Record rec;
		/// <summary>
		/// Caller's Nota, bound to rec, so reads go through it.
		/// </summary>
		Nota gameReader;

		public BaseWrapper (string baseFileName, Nota gameReader)
		{
			this.gameReader = gameReader;
			// Cuts the name at its last dot before opening, e.g. "lessons.dat" becomes "lessons";
			// a name with no dot is used as is.
			int pos = baseFileName.LastIndexOf (".", baseFileName.Length - 1);
			if (pos != -1)
				baseFileName = baseFileName.Substring (0, pos);
			cbase = Rendario.Chess.CADB.BaseCollection.BaseOpen(0, baseFileName);
			Rendario.Chess.CADB.RecordPattern recPattern = cbase.GetRecordPattern ();
			rec = new Rendario.Chess.CADB.Record (recPattern);
			rec.SetGameReader (gameReader);
		}

		public Nota Read (int baseIndex)
		{
			// Returns the same Nota instance on every call, so a kept result changes at the next
			// Read on any wrapper sharing that reader.
			cbase.Read (baseIndex, rec);
			return gameReader;
		}
	}

	//----------------------------
	public class ContentManager
	{
		ArrayList courses;
		ArrayList bases;
		/// <summary>
		/// One Nota shared by every BaseWrapper this manager creates.
		/// </summary>
		Nota pos;
		Course activeCourse;
		
		public int CourseCount
		{
			get
			{
				return courses.Count;
			}
		}

		public Course GetCourse (int index)
		{
			return (Course)courses[index];
		}

		//----------------------------
		public Course ActiveCourse
		{
			get
			{
				return activeCourse;
			}
		}
		public int ActiveCourseIndex
		{
			get
			{
				// -1 while no course has been added, since activeCourse is then null.
				return courses.IndexOf (activeCourse);
			}

			set
			{
				// Throws ArgumentOutOfRangeException for an index outside 0..CourseCount-1.
				activeCourse = (Course)courses[value];
			}
		}

		//----------------------------
		public ContentManager ()
		{
			this.pos = new Nota ();
			courses = new ArrayList ();
			bases = new ArrayList ();
			activeCourse = null;
		}

		/// <summary>
		/// diffFileNames is read at the same index as courseFileNames, so it must be at least as
		/// long; a null entry leaves that course's difficulties at 0. Course.Base is still null
		/// while AddCourse runs.
		/// </summary>
		public void AddBase (string baseFileName, string[] courseFileNames,
			string[] diffFileNames)
		{
			BaseWrapper cbase = new BaseWrapper (baseFileName, pos);
			bases.Add (cbase);
			for (int i=0; i<courseFileNames.Length; i++)
			{
				Course course = AddCourse (courseFileNames[i], diffFileNames[i]);
				course.Base = cbase;
			}
		}

		public void AddBase (string baseFileName, string courseFileName, string diffFileName)
		{
			this.AddBase (baseFileName, new string[] {courseFileName}, new string[] {diffFileName});
		}
		public void AddBase (string baseFileName, string courseFileName)
		{
			this.AddBase (baseFileName, new string[] {courseFileName}, new string[] {null});
		}

//---------------------
		public Course AddCourse (string filename)
		{
			Course course = new Course ();

			//Open file
			FileStream inFile = new FileStream (filename, System.IO.FileMode.Open);
			StreamReader r = new StreamReader (inFile);

			string line;
			TreeNode curr = null, root = null;
			// Indent depth of curr; the root title line counts as depth 0.
			int curLevel = 0;

			//Read first line
			line = r.ReadLine ();
			line = line.TrimEnd ('\t');
			curr = new TreeNode (line);
			ThemeTag ctheme = new ThemeTag ();
			curr.Tag = ctheme;
			root = curr;
			course.Name = line;
			course.Root = root;
		
			ArrayList theoryData = new ArrayList ();
			ArrayList theoryNodes = new ArrayList ();
			ArrayList practiceData = new ArrayList ();
			ArrayList practiceNodes = new ArrayList ();
			while ((line = r.ReadLine ()) != null)
			{
				//Remove trailing tabs
				line = line.TrimEnd ('\t');
				//Skip blank lines
				if (line.Length == 0)
					continue;
				// Later lines are tabs for depth, a title, and optionally a tab then a number
				// ending in 'p' (exercise) or 't' (example): "\t\tKnight fork\t12p" is depth 2,
				// title "Knight fork", exercise at base record 12.
				int newLevel;
				//Handle leading tabs
				for (newLevel=0; line[newLevel] == '\t'; newLevel++){}
				line = line.Substring (newLevel);

				//Get title and number
				int idx = line.LastIndexOf ('\t');
				// Any line with a tab loses the text after its last tab from the title, even when
				// that text is not a valid number; such a line then becomes a theme.
				string title = null;
				if (idx >= 0)
					title = line.Substring (0, idx);
				else
					title = line;
				int num = -1;
				char c = line[line.Length - 1];
				if (c == 'p' || c == 't')
				{
					//possible example or exercise
					if (idx >= 0)
					{
						//indeed
						string numstr;
						try
						{
							// Takes the characters between the tab and the final letter; an empty
							// or non-numeric part throws, is caught, and leaves num at -1, and a
							// negative number also fails the num >= 0 test, so both cases become
							// themes.
							numstr = line.Substring (idx + 1, line.Length - idx - 2);
							num = Convert.ToInt32 (numstr);
						}
						catch {}
					}
				}
				TreeNode node = new TreeNode ();
				object tag = null;
				if (num >= 0)
				{
					if (c == 'p')
					{
						// The tag stores the position in the practice list, while practiceData
						// keeps the base record number at that position.
						tag = new ExerciseTag (practiceData.Count);
						practiceData.Add (num);
						practiceNodes.Add (node);
					}
					else if (c == 't')
					{
						tag = new ExampleTag (theoryData.Count);
						theoryData.Add (num);
						theoryNodes.Add (node);
						node.ImageIndex = 1;
						node.SelectedImageIndex = 1;
					}
				}
				else		//It's a theme then
				{
					tag = new ThemeTag ();
					node.ImageIndex = 2;
					node.SelectedImageIndex = 2;
				}

				node.Text = title;
				node.Tag = tag;

				// An equal depth makes the node a sibling of curr; any greater depth makes it
				// curr's child and raises curLevel by one only; a smaller depth climbs back.
				if (newLevel == curLevel)
				{
					//Make it sibling
					curr.Parent.Nodes.Add (node);
				}
				else if (newLevel > curLevel)
				{
					//Make it child 
					curr.Nodes.Add (node);
					curLevel++;
				}
				else
				{
					//now we must back to parent
					int j = curLevel - newLevel + 1;
					while (j-- > 0)
						curr = curr.Parent;
					//And make it sibling
					curr.Nodes.Add (node);
					curLevel = newLevel;
				}

				curr = node;

				if (num >= 0)
				{
					//count examples and themes for folders
					for (TreeNode parent = curr.Parent; parent != null; parent = parent.Parent)
					{
						ThemeTag theme = parent.Tag as ThemeTag;
						if (curr.Tag is ExerciseTag)
						{
							if (theme.FirstExercise < 0)
								theme.FirstExercise = practiceData.Count - 1;
							theme.TotalExercises++;
						}
						else if (curr.Tag is ExampleTag)
						{
							if (theme.FirstExample < 0)
								theme.FirstExample = theoryData.Count - 1;
							theme.TotalExamples++;
						}
					}
				}

				//images
				if (tag is ExerciseTag)
				{
					curr.ImageIndex = 2;
					curr.SelectedImageIndex = 2;
				}
				else if (tag is ExampleTag)
				{
					curr.ImageIndex = 1;
					curr.SelectedImageIndex = 1;
				}
				else if (tag is ThemeTag)
				{
					curr.ImageIndex = 0;
					curr.SelectedImageIndex = 0;
				}
			}
			//-----------------
			r.Close ();

			//Now init course arrays
			course.PracticeData = new PracticeEntry[practiceData.Count];
			for (int i=0; i<course.PracticeData.Length; i++)
			{
				course.PracticeData[i] = new PracticeEntry ();
				course.PracticeData[i].BaseIndex = (int)practiceData[i];
				course.PracticeData[i].TreeNode = (TreeNode)practiceNodes[i];
				course.PracticeData[i].Difficulty = 0;
			}
			course.TheoryData = new TheoryEntry[theoryData.Count];
			for (int i=0; i<course.TheoryData.Length; i++)
			{
				course.TheoryData[i] = new TheoryEntry ();
				course.TheoryData[i].BaseIndex = (int)theoryData[i];
				course.TheoryData[i].TreeNode = (TreeNode)theoryNodes[i];
			}


			courses.Add (course);
			// The first course ever added becomes active; later ones leave the choice alone.
			if (courses.Count == 1)
				activeCourse = course;

			return course;
		}

		public Course AddCourse (string filename, string diffname)
		{
			Course course = this.AddCourse (filename);
			if (diffname == null)
				return course;

			FileStream inFile = new FileStream (diffname, System.IO.FileMode.Open);
			System.IO.BinaryReader r = new System.IO.BinaryReader (inFile);
			try
			{
				// One Int16 per exercise in course order; a shorter file throws at ReadInt16 after
				// the course is already in the list, and finally still closes the reader.
				for (int i=0; i < course.TotalExercises; i++)
				{
					course.PracticeData[i].Difficulty = r.ReadInt16 ();
				}
			}
			finally
			{
				r.Close ();
			}
			return course;
		}

		public void DumpCourseDifficulties ()
		{
			//Dump
			int course_N = 0;
			// Courses go to course1.txt, course2.txt and so on in the working directory, in the
			// order added, as binary Int16 values despite the extension.
			Player.XMLPlayer player = new Rendario.TrainingApps.Player.XMLPlayer ();
			foreach (Course course in courses)
			{
				FileStream file = new FileStream ("course" + (++course_N) + ".txt",
					FileMode.Create);
				BinaryWriter w = new BinaryWriter (file);

				for (int i=0; i < course.TotalExercises; i++)
				{
					// Loads the exercise into the shared pos, which the player then uses; the
					// player's TotalScore after StartTask is cast to short and written as the
					// difficulty.
					course.Base.Read (course.PracticeData[i].BaseIndex);
					player.Gamer = pos;
					player.StartTask ();
					w.Write ((short)player.TotalScore);
				}
				w.Close ();
			}
		}
	}
}
