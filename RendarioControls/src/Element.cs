using System;
using System.Drawing;

namespace Rendario.Controls
{
	/// <summary>
	/// A piece of text that Notation lays out and draws: a text comment, or a move (MoveElement).
	/// Bounds are in the notation's content coordinates, before scrolling.
	/// </summary>
	public class Element
	{
		private string text;
		private Rectangle bounds;
		private bool selected = false;

		public Element(string text)
		{
			this.text = text;
		}

		public bool Selected
		{
			get { return selected; }
			set { selected = value; }
		}

		internal string Text
		{
			get { return text; }
		}

		internal Rectangle Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public bool HitTest(int x, int y)
		{
			return bounds.Contains(x, y);
		}
	}
}
