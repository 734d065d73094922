using System;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// A chess position: the 64 squares, the side to move, castling rights, en-passant square and
	/// move number.
	/// </summary>
	public class Rules
	{
		/// <summary>The standard start position.</summary>
		public Rules()
		{
		}

		/// <summary>A copy of the position other shows.</summary>
		public Rules(Rules other)
		{
		}

		/// <summary>The piece on a square, 0 when empty.</summary>
		public byte this[int square]
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		/// <summary>0 when white is to move, 1 for black.</summary>
		public byte Player
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Reads a FEN; fields missing after the placement take their defaults (w - - 0 1).
		/// Throws FormatException on a malformed placement.
		/// </summary>
		public void SetFEN(string fen)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The move from one square to another in this position, with its piece, capture and,
		/// when promotion is not 0, the promotion piece (coded with its colour).
		/// </summary>
		public Move CreateMove(byte from, byte to, byte promotion)
		{
			throw new NotImplementedException();
		}

		/// <summary>Makes the move: castling moves the rook, en passant takes the pawn.</summary>
		public void MakeMove(Move move)
		{
			throw new NotImplementedException();
		}
	}
}
