using System;
using System.Collections;

namespace Rendario.Controls
{
	/// <summary>
	/// A mark drawn over the board in one colour: a cell marker or a line between two cells.
	/// </summary>
	public abstract class Marker
	{
		private MarkerColor clr;
		public MarkerColor Clr
		{
			get { return clr; }
			set { clr = value; }
		}

		/// <summary>
		/// Reads a markers string: tokens separated by spaces or commas, each a colour letter
		/// (R, G, Y, B) and one square ("Re4", a cell marker) or two squares ("Gd1d8", an arrow).
		/// Null or empty gives no markers; a malformed token throws FormatException.
		/// </summary>
		public static Marker[] ParseString(string str)
		{
			ArrayList list = new ArrayList();
			if (str != null)
			{
				foreach (string token in str.Split(new char[] {' ', ','}))
				{
					if (token.Length == 0) continue;
					Marker marker;
					if (token.Length == 3)
						marker = new CellMarker(ParseSquare(token, 1));
					else if (token.Length == 5)
						marker = new LineMarker(ParseSquare(token, 1), ParseSquare(token, 3), LineMarkerType.Arrow);
					else
						throw new FormatException("Bad marker: " + token);
					int colour = "RGYB".IndexOf(token[0]);
					if (colour < 0)
						throw new FormatException("Bad marker colour: " + token);
					marker.Clr = (MarkerColor) colour;
					list.Add(marker);
				}
			}
			return (Marker[]) list.ToArray(typeof(Marker));
		}

		private static byte ParseSquare(string token, int at)
		{
			int file = token[at] - 'a';
			int rank = token[at + 1] - '1';
			if (file < 0 || file > 7 || rank < 0 || rank > 7)
				throw new FormatException("Bad marker square: " + token);
			return (byte) (rank * 8 + file);
		}
	}

	public class CellMarker : Marker
	{
		private byte cell;
		public byte Cell
		{
			get { return cell; }
		}

		public CellMarker(byte cell)
		{
			this.cell = cell;
		}
	}

	public class LineMarker : Marker
	{
		private byte from;
		private byte to;
		private LineMarkerType subType;

		public byte From
		{
			get { return from; }
		}

		public byte To
		{
			get { return to; }
		}

		/// <summary>
		/// Arrow draws a head at To; the other types a plain line.
		/// </summary>
		public LineMarkerType SubType
		{
			get { return subType; }
			set { subType = value; }
		}

		public LineMarker(byte from, byte to, LineMarkerType subType)
		{
			this.from = from;
			this.to = to;
			this.subType = subType;
		}
	}
}
