// A small stand-in written for this project for the NineRays.Instrumentation control library,
// which cannot be had here.

namespace NineRays.Instrumentation
{
	/// <summary>
	/// Where a part of a Level or Slider (ticks, labels, value) is drawn: not at all, above the
	/// bar or below it.
	/// </summary>
	public enum SliderElementsPosition
	{
		None,
		TopLeft,
		BottomLeft
	}
}
