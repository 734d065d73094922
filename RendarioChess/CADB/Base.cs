using System;
using Rendario.Chess.Gamer;

namespace Rendario.Chess.CADB
{
	public class BaseCollection
	{
		/// <summary>Reads the UTF-8 text base name + ".txt".</summary>
		public static Base BaseOpen(int kind, string name) { throw new NotImplementedException(); }
	}

	public class Base
	{
		public RecordPattern GetRecordPattern() { throw new NotImplementedException(); }
		/// <summary>Fills the record's Nota with game index (from 1), at its start (Counter 0, made).</summary>
		public void Read(int index, Record record) { throw new NotImplementedException(); }
	}

	public class RecordPattern
	{
	}

	public class Record
	{
		public Record(RecordPattern pattern) { }
		public void SetGameReader(Nota nota) { throw new NotImplementedException(); }
	}
}
