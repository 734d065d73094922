using System;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// A chess position: the 64 squares, the side to move, castling rights, en-passant square and
	/// move number.
	/// </summary>
	public class Rules
	{
		private const string StartFEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
		private const string PieceLetters = "PNBRQK";

		private byte[] squares = new byte[64];
		private byte player;
		// Castling rights as the letters of a FEN castling field: "KQkq", "" for none.
		private string castling = "";
		// The square a pawn passed over on the last move, -1 for none.
		private int epSquare = -1;
		private int moveNumber = 1;

		/// <summary>The standard start position.</summary>
		public Rules()
		{
			SetFEN(StartFEN);
		}

		/// <summary>A copy of the position other shows.</summary>
		public Rules(Rules other)
		{
			CopyFrom(other);
		}

		/// <summary>The piece on a square, 0 when empty.</summary>
		public byte this[int square]
		{
			get { return squares[square]; }
			set { squares[square] = value; }
		}

		/// <summary>0 when white is to move, 1 for black.</summary>
		public byte Player
		{
			get { return player; }
			set { player = value; }
		}

		internal void CopyFrom(Rules other)
		{
			squares = (byte[]) other.squares.Clone();
			player = other.player;
			castling = other.castling;
			epSquare = other.epSquare;
			moveNumber = other.moveNumber;
		}

		/// <summary>
		/// Reads a FEN; fields missing after the placement take their defaults (w - - 0 1).
		/// Throws FormatException on a malformed placement.
		/// </summary>
		public void SetFEN(string fen)
		{
			string[] fields = fen.Trim().Split(' ');
			string[] ranks = fields[0].Split('/');
			if (ranks.Length != 8)
				throw new FormatException("FEN placement needs 8 ranks: " + fen);
			byte[] board = new byte[64];
			for (int r = 0; r < 8; r++)
			{
				// The FEN lists rank 8 first.
				int file = 0;
				foreach (char c in ranks[r])
				{
					if (c >= '1' && c <= '8')
						file += c - '0';
					else
					{
						int k = PieceLetters.IndexOf(Char.ToUpper(c));
						if (k < 0 || file > 7)
							throw new FormatException("Bad FEN placement: " + fen);
						board[(7 - r) * 8 + file] = (byte) (k + 1 + (Char.IsLower(c) ? 0x10 : 0));
						file++;
					}
				}
				if (file != 8)
					throw new FormatException("Bad FEN rank: " + ranks[r]);
			}
			squares = board;
			player = (byte) (fields.Length > 1 && fields[1] == "b" ? 1 : 0);
			castling = fields.Length > 2 && fields[2] != "-" ? fields[2] : "";
			epSquare = fields.Length > 3 && fields[3].Length == 2 ? SquareOf(fields[3]) : -1;
			moveNumber = fields.Length > 5 ? Int32.Parse(fields[5]) : 1;
		}

		/// <summary>The square of a name such as "e4".</summary>
		internal static int SquareOf(string name)
		{
			return (name[1] - '1') * 8 + (name[0] - 'a');
		}

		/// <summary>
		/// The move from one square to another in this position, with its piece, capture and,
		/// when promotion is not 0, the promotion piece (coded with its colour).
		/// </summary>
		public Move CreateMove(byte from, byte to, byte promotion)
		{
			Move move = new Move(from, to);
			move.Piece = squares[from];
			move.Captured = squares[to];
			if ((move.Piece & 0x0f) == 1 && to == epSquare && move.Captured == 0)
				move.Captured = (byte) (move.Piece ^ 0x10);
			if (promotion != 0)
			{
				move.FPromotion = true;
				// The colour is the mover's, whatever colour bit the caller gave.
				move.EPiece = (byte) ((promotion & 0x0f) | (move.Piece & 0x10));
			}
			return move;
		}

		/// <summary>
		/// Whether the move is legal here for the side to move: the piece's own movement, castling
		/// with its right held, en passant onto the square the last double step passed, and no move
		/// that leaves the mover's king in check.
		/// </summary>
		public bool IsLegal(Move move)
		{
			int from = move.OldPos;
			int to = move.NewPos;
			byte piece = squares[from];
			if (piece == 0 || Side(piece) != player || (squares[to] != 0 && Side(squares[to]) == player))
				return false;
			if ((piece & 0x0f) == 6 && from == (player == 0 ? 4 : 60) && (to - from == 2 || from - to == 2))
			{
				// Castling: the right, empty squares up to the rook, the king neither in check nor
				// passing an attacked square; the square it lands on is tried below.
				int step = to > from ? 1 : -1;
				string right = step == 1 ? "K" : "Q";
				if (castling.IndexOf(player == 0 ? right : right.ToLower()) < 0)
					return false;
				for (int s = from + step; s != (step == 1 ? from + 3 : from - 4); s += step)
					if (squares[s] != 0)
						return false;
				if (Attacked(from, 1 - player) || Attacked(from + step, 1 - player))
					return false;
			}
			else if (!Reaches(from, to))
				return false;
			Rules after = new Rules(this);
			after.MakeMove(CreateMove((byte) from, (byte) to, 0));
			byte king = (byte) (6 | (player == 1 ? 0x10 : 0));
			for (int s = 0; s < 64; s++)
				if (after.squares[s] == king)
					return !after.Attacked(s, 1 - player);
			return true;
		}

		private static int Side(byte piece)
		{
			return (piece & 0x10) != 0 ? 1 : 0;
		}

		/// <summary>
		/// Whether the piece on from moves to to by its own movement, castling aside: only the
		/// knight jumps; a pawn steps forward onto an empty square, twice from its home rank, and
		/// takes diagonally a piece or onto the en passant square.
		/// </summary>
		private bool Reaches(int from, int to)
		{
			byte piece = squares[from];
			int df = (to & 7) - (from & 7);
			int dr = (to >> 3) - (from >> 3);
			int adf = Math.Abs(df);
			int adr = Math.Abs(dr);
			switch (piece & 0x0f)
			{
				case 1:
					int dir = Side(piece) == 0 ? 1 : -1;
					if (adf == 1 && dr == dir)
						return squares[to] != 0 || to == epSquare;
					if (df != 0 || squares[to] != 0)
						return false;
					return dr == dir || (dr == 2 * dir && squares[from + 8 * dir] == 0
						&& (from >> 3) == (dir == 1 ? 1 : 6));
				case 2:
					return adf * adr == 2;
				case 3:
					if (adf != adr)
						return false;
					break;
				case 4:
					if (df != 0 && dr != 0)
						return false;
					break;
				case 5:
					if (adf != adr && df != 0 && dr != 0)
						return false;
					break;
				case 6:
					return adf <= 1 && adr <= 1;
				default:
					return false;
			}
			// A bishop, rook or queen needs each square between empty.
			int stepBy = Math.Sign(dr) * 8 + Math.Sign(df);
			if (stepBy == 0)
				return false;
			for (int s = from + stepBy; s != to; s += stepBy)
				if (squares[s] != 0)
					return false;
			return true;
		}

		/// <summary>Whether a piece of the side attacks the square.</summary>
		private bool Attacked(int square, int side)
		{
			for (int s = 0; s < 64; s++)
			{
				byte piece = squares[s];
				if (piece == 0 || Side(piece) != side)
					continue;
				if ((piece & 0x0f) == 1)
				{
					// A pawn attacks the squares diagonally ahead, whatever stands there.
					if (Math.Abs((square & 7) - (s & 7)) == 1 && (square >> 3) - (s >> 3) == (side == 0 ? 1 : -1))
						return true;
				}
				else if (Reaches(s, square))
					return true;
			}
			return false;
		}

		/// <summary>Makes the move: castling moves the rook, en passant takes the pawn.</summary>
		public void MakeMove(Move move)
		{
			int from = move.OldPos;
			int to = move.NewPos;
			int piece = move.Piece & 0x0f;
			epSquare = -1;
			if (piece != 0)
			{
				if (piece == 1 && (to & 7) != (from & 7) && squares[to] == 0)
					// En passant: the pawn taken stands beside the one that moves.
					squares[(from & ~7) | (to & 7)] = 0;
				if (piece == 6 && to - from == 2)
					MoveRook(from + 3, from + 1);
				else if (piece == 6 && from - to == 2)
					MoveRook(from - 4, from - 1);
				if (piece == 1 && (to - from == 16 || from - to == 16))
					epSquare = (from + to) / 2;
				squares[to] = move.FPromotion ? move.EPiece : squares[from];
				squares[from] = 0;
				DropCastling(from);
				DropCastling(to);
			}
			if (player == 1)
				moveNumber++;
			player = (byte) (1 - player);
		}

		private void MoveRook(int from, int to)
		{
			squares[to] = squares[from];
			squares[from] = 0;
		}

		/// <summary>A move from or to a king's or rook's home square ends those rights.</summary>
		private void DropCastling(int square)
		{
			string lost = "";
			switch (square)
			{
				case 0: lost = "Q"; break;
				case 4: lost = "KQ"; break;
				case 7: lost = "K"; break;
				case 56: lost = "q"; break;
				case 60: lost = "kq"; break;
				case 63: lost = "k"; break;
			}
			foreach (char c in lost)
				castling = castling.Replace(c.ToString(), "");
		}
	}
}
