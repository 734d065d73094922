/*
 * Mouse presses on a tree node are reported through this control's own NodeMouseClick event,
 * raised from OnMouseDown with the pressed node and the click count from MouseEventArgs.
 */
using System;
using System.Windows.Forms;

namespace Rendario.Controls
{
	/// <summary>
	/// A TreeView raising NodeMouseClick for a press on a node, with Clicks 2 for a double click.
	/// </summary>
	public class TreeViewBonus : System.Windows.Forms.TreeView
	{
		public delegate void TreeNodeMouseClickEventHandler(object sender, TreeNodeMouseClickEventArgs e);

		/// <summary>
		/// The new modifier hides TreeView's own NodeMouseClick, so only handlers attached through
		/// a TreeViewBonus reference receive this event.
		/// </summary>
		public new event TreeNodeMouseClickEventHandler NodeMouseClick;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A press on empty space finds no node, so nothing is raised.
			TreeNode node = GetNodeAt(e.X, e.Y);
			if (node != null && NodeMouseClick != null)
				NodeMouseClick(this, new TreeNodeMouseClickEventArgs(node, e.Clicks));
		}
	}

	public class TreeNodeMouseClickEventArgs : EventArgs
	{
		private TreeNode node;
		private int clicks;

		public TreeNode Node
		{
			get { return node; }
		}

		public int Clicks
		{
			get { return clicks; }
		}

		public TreeNodeMouseClickEventArgs(TreeNode node, int clicks)
		{
			this.node = node;
			this.clicks = clicks;
		}
	}
}
