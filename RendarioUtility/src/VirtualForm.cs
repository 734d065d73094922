using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Rendario.Utility
{
	/// <summary>
	/// One screen drawn on the host form of its manager. Only the controls of the screen
	/// shown last are on the host.
	/// </summary>
	public class VirtualForm
	{
		private static Rectangle screenBounds = Screen.PrimaryScreen.Bounds;
		private static bool isPortair = screenBounds.Height > screenBounds.Width;
		private static bool is480x640 = (screenBounds.Width == 480 && screenBounds.Height == 640)
			|| (screenBounds.Width == 640 && screenBounds.Height == 480);

		private VirtualFormManager manager;
		private VirtualForm parent;
		private string caption;
		private DialogResult dialogResult = DialogResult.None;
		// the screen's menu items, built on first read and again after ForceMenuChanged or a
		// language change
		private MenuItem[] menuItems;
		private bool menuBuilt = false;
		// added controls and their portrait bounds
		private ArrayList controls = new ArrayList();
		private ArrayList portairBounds = new ArrayList();

		public VirtualForm(VirtualFormManager manager)
		{
			this.manager = manager;
			manager.Register(this);
		}

		/// <summary>
		/// The screen the program runs on; the screens lay themselves out from it.
		/// </summary>
		public static Rectangle ScreenBounds
		{
			get { return screenBounds; }
			set { screenBounds = value; }
		}

		public static bool IsPortair
		{
			get { return isPortair; }
			set { isPortair = value; }
		}

		public static bool Is480x640
		{
			get { return is480x640; }
			set { is480x640 = value; }
		}

		public VirtualFormManager Manager
		{
			get { return manager; }
		}

		/// <summary>
		/// The host's title while this screen shows.
		/// </summary>
		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				if (manager.ActiveForm == this)
					manager.Host.Text = caption;
			}
		}

		public DialogResult DialogResult
		{
			get { return dialogResult; }
			set { dialogResult = value; }
		}

		/// <summary>
		/// The screen shown again when this one closes; null sends the close to the manager.
		/// </summary>
		public VirtualForm Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		/// <summary>
		/// The screen's own menu items, built once by GetCustomMenuItems and kept, so that what a
		/// screen sets on them lasts; null when it builds none.
		/// </summary>
		public MenuItem[] MenuItems
		{
			get
			{
				if (!menuBuilt)
				{
					menuItems = GetCustomMenuItems();
					if (menuItems != null && menuItems.Length == 0)
						menuItems = null;
					menuBuilt = true;
				}
				return menuItems;
			}
		}

		public void AddControl(Control control)
		{
			controls.Add(control);
		}

		/// <summary>
		/// Puts this screen's controls on the host in place of the shown screen's ones.
		/// </summary>
		public void Show()
		{
			Form host = manager.Host;
			host.SuspendLayout();
			VirtualForm active = manager.ActiveForm;
			if (active != null)
			{
				foreach (Control c in active.controls)
					host.Controls.Remove(c);
			}
			foreach (Control c in controls)
				host.Controls.Add(c);
			host.Text = caption;
			host.ResumeLayout();

			manager.ActiveForm = this;
			OnShow();
			manager.OnProvideCustomMenu(this, MenuItems);
		}

		/// <summary>
		/// Tells the parent of the close, then shows it unless it has shown another screen; without
		/// a parent, raises the manager's FormClose.
		/// </summary>
		public void Close()
		{
			OnClose();
			if (parent != null)
			{
				parent.OnChildClose(this);
				if (manager.ActiveForm == this)
					parent.Show();
			}
			else
			{
				manager.OnFormClose(this);
			}
		}

		/// <summary>
		/// Builds the menu items anew, and provides them now when this screen is the one shown.
		/// </summary>
		public void ForceMenuChanged()
		{
			menuBuilt = false;
			if (manager.ActiveForm == this)
				manager.OnProvideCustomMenu(this, MenuItems);
		}

		/// <summary>
		/// Stores the location and size of each added control, the portrait layout.
		/// </summary>
		public void SavePortair()
		{
			portairBounds.Clear();
			foreach (Control c in controls)
				portairBounds.Add(c.Bounds);
		}

		public virtual void LoadPortair()
		{
			for (int i = 0; i < portairBounds.Count; i++)
				((Control)controls[i]).Bounds = (Rectangle)portairBounds[i];
		}

		/// <summary>
		/// Lays the screen out for landscape; each screen does its own.
		/// </summary>
		public virtual void RotateForm()
		{
		}

		/// <summary>
		/// The controls are laid out for 240x320; on a 480x640 screen each added control gets
		/// twice its location and size.
		/// </summary>
		public virtual void CheckScreenResolution()
		{
			if (!is480x640)
				return;
			foreach (Control c in controls)
			{
				c.Location = new Point(c.Location.X * 2, c.Location.Y * 2);
				c.Size = new Size(c.Size.Width * 2, c.Size.Height * 2);
			}
		}

		/// <summary>
		/// Built menu items are built anew in the new language, each keeping its Enabled state.
		/// </summary>
		internal void LanguageChanged()
		{
			OnLanguageChanged();
			MenuItem[] old = menuItems;
			menuBuilt = false;
			if (old == null)
				return;
			MenuItem[] items = MenuItems;
			for (int i = 0; items != null && i < items.Length && i < old.Length; i++)
				items[i].Enabled = old[i].Enabled;
		}

		protected virtual void OnShow()
		{
		}

		protected virtual void OnClose()
		{
		}

		protected virtual void OnChildClose(VirtualForm form)
		{
		}

		protected virtual void OnLanguageChanged()
		{
		}

		protected virtual MenuItem[] GetCustomMenuItems()
		{
			return null;
		}
	}
}
