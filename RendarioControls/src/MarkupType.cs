/*
 * Enumerations of marker kinds and colours, and the move-made event delegate.
 */
namespace Rendario.Controls
{
	public enum CellMarkerType {
		Rect,
		BoldCircle,
		Plus,
		Star,
		Romb,
		Minus,
		Circle,
		Cross
	}

	public enum LineMarkerType
	{
		/// <summary>
		/// Starts at 1, so Arrow is 8 and the value 0 names no line kind.
		/// </summary>
		Dash = 1,
		DashDot,
		Solid1,
		Solid2,
		Solid4,
		Solid6,
		Solid8,
		Arrow
	}

	public enum MarkerType
	{
		Unknown = 0,
		Marker,
		Line
	}

	public enum MarkerColor {
		Red,
		Green,
		Yellow,
		Blue,
		Blink
	}

	public delegate void MoveMadeEventHandler(object sender, MoveMadeEventArgs e);
}
