/*
 * Keeps a rolling text of the last maxLen full moves in numbered notation, e.g. "1.e4 e5 2.Nf3 ";
 * a game starting with black opens with "1...e5". curColor 0 means white moves next, and
 * movesInQueue counts the moves black has completed.
 */
using Rendario.Chess.Gamer;
using System.Text;

namespace Rendario.TrainingApps.Common
{
	public class NotationQueue
	{
		System.Collections.ArrayList queue;
		int maxLen;
		int movesInQueue;
		int moveNumber;
		int curColor;

		public NotationQueue (int maxLen)
		{
			this.queue = new System.Collections.ArrayList ();
			this.maxLen = maxLen;
			Restart (0);
		}

		public void Restart (int startColor)
		{
			queue.Clear ();
			movesInQueue = 0;
			moveNumber = 1;
			this.curColor = startColor;
		}

		public void AddMove (Move mv)
		{
			string moveStr = mv.AsString;
			// When full, drops the oldest lone entry or white-black pair: with maxLen 2 after 1.e4
			// e5 2.Nf3 Nc6, adding 3.Bb5 leaves 2.Nf3 Nc6 3.Bb5.
			if (movesInQueue == maxLen)
			{
				if (queue.Count % 2 == 1)
					queue.RemoveAt (0);
				else
					queue.RemoveRange (0, 2);
				movesInQueue--;
			}

			string str;
			if (curColor == 0)
			{
				str = string.Format ("{0}.{1}", moveNumber, moveStr);
			}
			else
			{
				if (queue.Count == 0)
					str = string.Format ("{0}...{1}", moveNumber, moveStr);
				else
					str = string.Format ("{0}", moveStr);

				movesInQueue++;
				moveNumber++;
			}
			curColor = 1 - curColor;
			
			queue.Add (str);
		}

		public void RemoveLastMove ()
		{
			if (curColor == 0)
			{
				moveNumber--;
				movesInQueue--;
			}
			queue.RemoveAt (queue.Count - 1);
			curColor = 1 - curColor;
		}

		public string AsString
		{
			get
			{
				System.Text.StringBuilder ret = new StringBuilder ();
				foreach (string str in queue)
				{
					ret.Append (str);
					ret.Append (' ');
				}
				return ret.ToString ();
			}
		}
	}
}
