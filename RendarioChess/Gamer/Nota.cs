using System;
using System.Collections;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// A game record: a start position and one line of moves M1..MN, with comments on its nodes.
	/// The position it shows (the Rules it derives from) follows (Counter, made).
	/// </summary>
	public class Nota : Rules
	{
		public Nota()
		{
		}

		/// <summary>A full, independent copy: moves, comments and state.</summary>
		public Nota(Nota other) : base(other)
		{
		}

		public int Counter { get { throw new NotImplementedException(); } }
		public int MaxCounter { get { throw new NotImplementedException(); } }
		/// <summary>Side to move at node 0.</summary>
		public byte StartPlayer { get { throw new NotImplementedException(); } }
		public int LnCur { get { throw new NotImplementedException(); } }
		public int LnTotal { get { throw new NotImplementedException(); } }

		public void GoToPosition(int counter, bool made) { throw new NotImplementedException(); }
		public void LnGotoAB(int counter, bool made) { throw new NotImplementedException(); }
		public void LnGotoPrev(bool made) { throw new NotImplementedException(); }
		public void LnGotoNext(bool made) { throw new NotImplementedException(); }
		/// <summary>The move to be played from the position shown; null past the end.</summary>
		public Move LnMove() { throw new NotImplementedException(); }
		/// <summary>Move Mk (1..MaxCounter), read without moving the state.</summary>
		public Move GetMove(int counter) { throw new NotImplementedException(); }

		public int AntGetCommentCount(int node) { throw new NotImplementedException(); }
		public int AntGetType(int node, int index) { throw new NotImplementedException(); }
		public string AntGetComment(int node, int index) { throw new NotImplementedException(); }
		/// <summary>The node's markers string (type 1), null when none.</summary>
		public string GetMarkersComment(int node) { throw new NotImplementedException(); }
		/// <summary>In every text comment (type 0), each char key is replaced by its string.</summary>
		public void TranslateComments(Hashtable table) { throw new NotImplementedException(); }
		/// <summary>
		/// Move counter's text, numbered from totalMoves half-moves (0 is white's first): "1.e2-e4";
		/// a black move gets "1...e7-e5" when first is true, else no number. Does not move the state.
		/// </summary>
		public string AnnotatedMoveString(int counter, int totalMoves, bool first) { throw new NotImplementedException(); }
	}
}
