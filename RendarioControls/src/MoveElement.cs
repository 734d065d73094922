using System;

namespace Rendario.Controls
{
	/// <summary>
	/// A move of the notation: Counter k names move Mk, 0 the start position.
	/// </summary>
	public class MoveElement : Element
	{
		private int counter;
		public int Counter
		{
			get { return counter; }
		}

		public MoveElement(int counter, string text) : base(text)
		{
			this.counter = counter;
		}
	}
}
