using System;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// One move: squares 0..63 (a1 = 0, h8 = 63), pieces coded 1..6 = P N B R Q K, 0x10 for black.
	/// </summary>
	public class Move
	{
		/// <summary>Piece letters at places 0, 2, ... 10, in the order P N B R Q K.</summary>
		public static string FigureSymbols = "P N B R Q K";
		/// <summary>Printed for a null move.</summary>
		public static string NullMoveSymbol = "--";

		public byte OldPos;
		public byte NewPos;
		/// <summary>The moving piece; 0 makes a null move.</summary>
		public byte Piece;
		/// <summary>The piece taken, 0 for none (the pawn for en passant).</summary>
		public byte Captured;
		public bool FPromotion;
		/// <summary>The piece a pawn becomes, coded with its colour.</summary>
		public byte EPiece;

		public Move(byte oldPos, byte newPos)
		{
			OldPos = oldPos;
			NewPos = newPos;
		}

		/// <summary>
		/// Long algebraic notation: "Ng1-f3", "e2-e4", "Qd1xd8", "e7-e8Q", "0-0", "0-0-0".
		/// </summary>
		public string AsString
		{
			get
			{
				if (Piece == 0)
					return NullMoveSymbol;
				int kind = Piece & 0x0f;
				if (kind == 6 && NewPos - OldPos == 2)
					return "0-0";
				if (kind == 6 && OldPos - NewPos == 2)
					return "0-0-0";
				string s = kind == 1 ? "" : Letter(kind);
				s += SquareName(OldPos) + (Captured != 0 ? "x" : "-") + SquareName(NewPos);
				if (FPromotion)
					s += Letter(EPiece & 0x0f);
				return s;
			}
		}

		private static string Letter(int kind)
		{
			return FigureSymbols[(kind - 1) * 2].ToString();
		}

		private static string SquareName(int square)
		{
			return ((char) ('a' + (square & 7))).ToString() + (char) ('1' + (square >> 3));
		}
	}
}
