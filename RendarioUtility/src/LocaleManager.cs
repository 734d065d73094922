using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Rendario.Utility
{
	/// <summary>
	/// The program's texts in each language, read from a UTF-8 tab-separated file: a first row
	/// "KEY", language names, then one row per key with its text in each language.
	/// </summary>
	public class LocaleManager
	{
		private string[] languages;
		// key -> string[] of texts, one per language
		private Hashtable texts = new Hashtable();
		private string activeLanguage;
		private int activeIndex;

		internal event EventHandler LanguageChanged;

		public LocaleManager(string file)
		{
			StreamReader reader = new StreamReader(file, Encoding.UTF8);
			try
			{
				string[] header = reader.ReadLine().TrimEnd('\r').Split('\t');
				languages = new string[header.Length - 1];
				Array.Copy(header, 1, languages, 0, languages.Length);

				string line;
				while ((line = reader.ReadLine()) != null)
				{
					line = line.TrimEnd('\r');
					if (line.Length == 0)
						continue;
					string[] cells = line.Split('\t');
					string[] row = new string[cells.Length - 1];
					Array.Copy(cells, 1, row, 0, row.Length);
					texts[cells[0]] = row;
				}
			}
			finally
			{
				reader.Close();
			}
			activeLanguage = languages[0];
			activeIndex = 0;
		}

		public string[] Languages
		{
			get { return languages; }
		}

		/// <summary>
		/// Setting another language raises the change; a name not in Languages gives the keys.
		/// </summary>
		public string ActiveLanguage
		{
			get { return activeLanguage; }
			set
			{
				if (value == activeLanguage)
					return;
				activeLanguage = value;
				activeIndex = Array.IndexOf(languages, value);
				ForceLanguageChanged();
			}
		}

		/// <summary>
		/// The key's text in the active language, or the key itself when it has none.
		/// </summary>
		public string this[string key]
		{
			get
			{
				string[] row = (string[])texts[key];
				if (row == null || activeIndex < 0 || activeIndex >= row.Length || row[activeIndex].Length == 0)
					return key;
				return row[activeIndex];
			}
		}

		public void ForceLanguageChanged()
		{
			if (LanguageChanged != null)
				LanguageChanged(this, EventArgs.Empty);
		}
	}
}
