using System;
using Rendario.Chess.Gamer;

namespace Rendario.Controls
{
	/// <summary>
	/// The move a board has just made, by the user (MoveMade) or by AnimateMove (MoveAnimated).
	/// </summary>
	public class MoveMadeEventArgs : EventArgs
	{
		private Move userMove;
		public Move UserMove
		{
			get { return userMove; }
		}

		public MoveMadeEventArgs(Move userMove)
		{
			this.userMove = userMove;
		}
	}
}
