/*
 * Keeps a list that accepts only Element values and raises ContentChanged after each insert,
 * removal, replacement or clear, unless BlockEvents is set. ForceContentChanged raises it even
 * while events are blocked.
 */
using System;

namespace Rendario.Controls
{
	public class ElementCollection : System.Collections.CollectionBase
	{
		protected bool blockEvents = false;
		public bool BlockEvents 
		{
			get { return blockEvents; }
			set { blockEvents = value; }
		}

		public event EventHandler ContentChanged;
		
		public Element this[int index]
		{
			get{return (Element) List[index];}
			set{List[index] = value;}
		}

		public int Add(Element value)
		{
			return List.Add (value);
		}

		public int IndexOf(Element value)
		{
			return List.IndexOf (value);
		}

		public void Insert(int index, Element value)
		{
			List.Insert(index, value);
		}

		public void Remove(Element value)
		{
			List.Remove(value);
		}

		public bool Contains(Element value)
		{
			return List.Contains(value);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			OnContentChanged();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			OnContentChanged();
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			OnContentChanged();
		}

		protected override void OnClearComplete()
		{
			OnContentChanged();
		}

		protected override void OnValidate(object value)
		{
			// Runs for every add, insert and set, including calls through the untyped IList
			// interface, so no other type can enter the list.
			if (!(value is Element) ) throw new ArgumentException("value must be of type Element.", "value" );
		}

		protected virtual void OnContentChanged()
		{
			if (!blockEvents && ContentChanged != null)
				ContentChanged(this,EventArgs.Empty);
		}
		/// <summary>
		/// Raises ContentChanged even when BlockEvents is set, for example once after a batch of
		/// changes made while events were blocked.
		/// </summary>
		public void ForceContentChanged()
		{
			if (ContentChanged != null)
				ContentChanged(this,EventArgs.Empty);
		}
	}
}
