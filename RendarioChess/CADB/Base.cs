using System;
using System.Collections;
using System.IO;
using System.Text;
using Rendario.Chess.Gamer;

namespace Rendario.Chess.CADB
{
	public class BaseCollection
	{
		/// <summary>Reads the UTF-8 text base name + ".txt".</summary>
		public static Base BaseOpen(int kind, string name)
		{
			return new Base(name + ".txt");
		}
	}

	/// <summary>
	/// A game base: "game" starts a game, "fen FEN" gives its start, "move e2e4" (or "e7e8q")
	/// adds a move, and "type text" a comment on the node of the last move line (node 0 before).
	/// </summary>
	public class Base
	{
		// An ArrayList of the lines of each game, after its "game" line.
		private ArrayList games = new ArrayList();

		internal Base(string file)
		{
			StreamReader reader = new StreamReader(file, Encoding.UTF8);
			try
			{
				ArrayList game = null;
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line == "game")
					{
						game = new ArrayList();
						games.Add(game);
					}
					else if (game != null && line.Trim().Length > 0)
						game.Add(line);
				}
			}
			finally
			{
				reader.Close();
			}
		}

		public RecordPattern GetRecordPattern()
		{
			return new RecordPattern();
		}

		/// <summary>Fills the record's Nota with game index (from 1), at its start (Counter 0, made).</summary>
		public void Read(int index, Record record)
		{
			ArrayList lines = (ArrayList) games[index - 1];
			Nota nota = record.gameReader;
			Rules start = new Rules();
			if (lines.Count > 0 && ((string) lines[0]).StartsWith("fen "))
				start.SetFEN(((string) lines[0]).Substring(4));
			nota.Clear(start);
			foreach (string line in lines)
			{
				int space = line.IndexOf(' ');
				string head = space < 0 ? line : line.Substring(0, space);
				string text = space < 0 ? "" : line.Substring(space + 1);
				if (head == "fen")
					continue;
				if (head == "move")
				{
					byte promotion = 0;
					if (text.Length > 4)
						promotion = (byte) ("pnbrq".IndexOf(text[4]) + 1);
					nota.AddMove((byte) Rules.SquareOf(text.Substring(0, 2)), (byte) Rules.SquareOf(text.Substring(2, 2)), promotion);
				}
				else
					nota.AddComment(Int32.Parse(head), text);
			}
			nota.GoToPosition(0, true);
		}
	}

	public class RecordPattern
	{
	}

	public class Record
	{
		internal Nota gameReader;

		public Record(RecordPattern pattern) { }
		public void SetGameReader(Nota nota)
		{
			gameReader = nota;
		}
	}
}
