// A small stand-in written for this project for the NineRays.Instrumentation control library,
// which cannot be had here.

using System.Drawing;

namespace NineRays.Instrumentation
{
	/// <summary>
	/// The colour a Level draws its segments in for values up to Number.
	/// </summary>
	public class ColorSection
	{
		internal Color Color;
		internal int Number;

		public ColorSection(Color color, int number)
		{
			Color = color;
			Number = number;
		}
	}
}
