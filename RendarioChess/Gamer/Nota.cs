using System;
using System.Collections;
using System.Text;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// A game record: a start position and one line of moves M1..MN, with comments on its nodes.
	/// The position it shows (the Rules it derives from) follows (Counter, made).
	/// </summary>
	public class Nota : Rules
	{
		/// <summary>One comment; never changed once made, so copies may share it.</summary>
		private class Comment
		{
			public int Type;
			public string Text;

			public Comment(int type, string text)
			{
				Type = type;
				Text = text;
			}
		}

		// Move Mk at k - 1.
		private ArrayList moves;
		// The position of node k at k, each built once and never changed.
		private ArrayList positions;
		// An ArrayList of Comment for node k at k.
		private ArrayList comments;
		private int counter;
		private bool made;

		public Nota()
		{
			Clear(new Rules());
		}

		/// <summary>A full, independent copy: moves, comments and state.</summary>
		public Nota(Nota other) : base(other)
		{
			moves = (ArrayList) other.moves.Clone();
			positions = (ArrayList) other.positions.Clone();
			comments = new ArrayList();
			foreach (ArrayList node in other.comments)
				comments.Add(node.Clone());
			counter = other.counter;
			made = other.made;
		}

		/// <summary>Starts an empty game from the start position, at Counter 0, made.</summary>
		internal void Clear(Rules start)
		{
			moves = new ArrayList();
			positions = new ArrayList();
			positions.Add(new Rules(start));
			comments = new ArrayList();
			comments.Add(new ArrayList());
			GoToPosition(0, true);
		}

		/// <summary>Appends a move made in the last position of the line.</summary>
		internal void AddMove(byte from, byte to, byte promotion)
		{
			Rules position = new Rules((Rules) positions[moves.Count]);
			Move move = position.CreateMove(from, to, promotion);
			position.MakeMove(move);
			moves.Add(move);
			positions.Add(position);
			comments.Add(new ArrayList());
		}

		/// <summary>Adds a comment to the last node of the line.</summary>
		internal void AddComment(int type, string text)
		{
			((ArrayList) comments[moves.Count]).Add(new Comment(type, text));
		}

		public int Counter { get { return counter; } }
		public int MaxCounter { get { return moves.Count; } }
		/// <summary>Side to move at node 0.</summary>
		public byte StartPlayer { get { return ((Rules) positions[0]).Player; } }
		public int LnCur { get { return made ? counter + 1 : counter; } }
		public int LnTotal { get { return moves.Count; } }

		/// <summary>
		/// Shows node counter when made, else the node before it; Counter becomes counter.
		/// </summary>
		public void GoToPosition(int counter, bool made)
		{
			this.counter = counter;
			this.made = made;
			int node = made ? counter : counter - 1;
			node = Math.Max(0, Math.Min(node, moves.Count));
			CopyFrom((Rules) positions[node]);
		}

		public void LnGotoAB(int counter, bool made)
		{
			GoToPosition(counter, made);
		}

		/// <summary>Steps one move back; stays at Counter 0.</summary>
		public void LnGotoPrev(bool made)
		{
			GoToPosition(Math.Max(0, counter - 1), made);
		}

		/// <summary>Steps one move on; stays at MaxCounter.</summary>
		public void LnGotoNext(bool made)
		{
			GoToPosition(Math.Min(moves.Count, counter + 1), made);
		}

		/// <summary>The move to be played from the position shown; null past the end.</summary>
		public Move LnMove()
		{
			return GetMove(LnCur);
		}

		/// <summary>Move Mk (1..MaxCounter), read without moving the state; null outside.</summary>
		public Move GetMove(int counter)
		{
			if (counter < 1 || counter > moves.Count)
				return null;
			return (Move) moves[counter - 1];
		}

		public int AntGetCommentCount(int node)
		{
			return ((ArrayList) comments[node]).Count;
		}

		public int AntGetType(int node, int index)
		{
			return ((Comment) ((ArrayList) comments[node])[index]).Type;
		}

		public string AntGetComment(int node, int index)
		{
			return ((Comment) ((ArrayList) comments[node])[index]).Text;
		}

		/// <summary>The node's markers string (type 1), null when none.</summary>
		public string GetMarkersComment(int node)
		{
			foreach (Comment comment in (ArrayList) comments[node])
				if (comment.Type == 1)
					return comment.Text;
			return null;
		}

		/// <summary>In every text comment (type 0), each char key is replaced by its string.</summary>
		public void TranslateComments(Hashtable table)
		{
			foreach (ArrayList node in comments)
			{
				for (int j = 0; j < node.Count; j++)
				{
					Comment comment = (Comment) node[j];
					if (comment.Type != 0)
						continue;
					StringBuilder text = new StringBuilder();
					foreach (char c in comment.Text)
					{
						if (table.ContainsKey(c))
							text.Append((string) table[c]);
						else
							text.Append(c);
					}
					// A new Comment, so a copy made before keeps the old text.
					node[j] = new Comment(0, text.ToString());
				}
			}
		}

		/// <summary>
		/// Move counter's text, numbered from totalMoves half-moves (0 is white's first): "1.e2-e4";
		/// a black move gets "1...e7-e5" when first is true, else no number. Does not move the state.
		/// </summary>
		public string AnnotatedMoveString(int counter, int totalMoves, bool first)
		{
			Move move = GetMove(counter);
			if (move == null)
				return "";
			int number = totalMoves / 2 + 1;
			if (totalMoves % 2 == 0)
				return number + "." + move.AsString;
			if (first)
				return number + "..." + move.AsString;
			return move.AsString;
		}
	}
}
