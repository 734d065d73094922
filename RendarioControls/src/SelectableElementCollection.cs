/*
 * Adds a single selection to the element list, keeping each element's Selected flag in step and
 * raising SelectedChanged. Removing the selected element clears the selection.
 */
using System;

namespace Rendario.Controls
{
	public class SelectableElementCollection : ElementCollection
	{
		private Element selectedElement = null;
		public Element SelectedElement
		{
			get {return selectedElement;}
			set
			{
				if (selectedElement == value) return;
				if (selectedElement!=null)
					selectedElement.Selected = false;

				// A value not in the collection, including null, leaves nothing selected.
				if (Contains(value))
				{
					selectedElement = value;
					selectedElement.Selected = true;
				}
				else
					selectedElement = null;
				
				OnSelectedChanged();
			}
		}

		public SelectableElementCollection()
		{
			selectedElement = null;
		}

		public event EventHandler SelectedChanged;

		public void TryToSelect(int x, int y)
		{
			Element el = null;
			// The first element in list order whose hit test passes is selected; a miss keeps the
			// current selection.
			foreach (Element el1 in List)
			{
				if (el1.HitTest(x,y))
				{
					el = el1;
					break;
				}
			}
			if (el != null)
			{
				SelectedElement = el;
			}
		}

		protected virtual void OnSelectedChanged()
		{
			if (!blockEvents && SelectedChanged != null)
				SelectedChanged(this,EventArgs.Empty);
		}

		protected override void OnContentChanged()
		{
			// Clears a selection that has left the collection before ContentChanged is raised, so
			// SelectedChanged comes first.
			if (selectedElement!=null)
				if (!Contains(selectedElement))
					SelectedElement = null;
			base.OnContentChanged();
		}


	}
}
