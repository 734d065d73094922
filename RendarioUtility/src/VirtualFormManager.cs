using System;
using System.Collections;
using System.Windows.Forms;

namespace Rendario.Utility
{
	public delegate void ProvideCustomMenuEventHandler(object sender, ProvideCustomMenuEventArgs args);

	/// <summary>
	/// The menu items of the screen just shown; null when it has none.
	/// </summary>
	public class ProvideCustomMenuEventArgs : EventArgs
	{
		private MenuItem[] items;

		public ProvideCustomMenuEventArgs(MenuItem[] items)
		{
			this.items = items;
		}

		public MenuItem[] Items
		{
			get { return items; }
		}
	}

	/// <summary>
	/// Keeps the screens drawn on one host form: which one shows, the closes of screens without
	/// a parent, the menu button and the language changes.
	/// </summary>
	public class VirtualFormManager
	{
		private Form host;
		private LocaleManager localeManager;
		private VirtualForm activeForm;
		private ArrayList forms = new ArrayList();

		public event EventHandler FormClose;
		public event EventHandler MenuClick;
		public event ProvideCustomMenuEventHandler ProvideCustomMenu;

		public VirtualFormManager(Form host, LocaleManager localeManager)
		{
			this.host = host;
			this.localeManager = localeManager;
			localeManager.LanguageChanged += new EventHandler(localeManager_LanguageChanged);
		}

		public Form Host
		{
			get { return host; }
		}

		public LocaleManager LocaleManager
		{
			get { return localeManager; }
		}

		/// <summary>
		/// The screen shown last.
		/// </summary>
		public VirtualForm ActiveForm
		{
			get { return activeForm; }
			set { activeForm = value; }
		}

		/// <summary>
		/// The screens attach this to their Menu buttons; MenuClick gets the button as sender.
		/// </summary>
		public void MenuClickHandler(object sender, EventArgs e)
		{
			if (MenuClick != null)
				MenuClick(sender, e);
		}

		internal void Register(VirtualForm form)
		{
			forms.Add(form);
		}

		internal void OnFormClose(VirtualForm form)
		{
			if (FormClose != null)
				FormClose(form, EventArgs.Empty);
		}

		internal void OnProvideCustomMenu(VirtualForm form, MenuItem[] items)
		{
			if (ProvideCustomMenu != null)
				ProvideCustomMenu(form, new ProvideCustomMenuEventArgs(items));
		}

		private void localeManager_LanguageChanged(object sender, EventArgs e)
		{
			foreach (VirtualForm form in forms)
				form.LanguageChanged();
			// the menu of the shown screen takes the new texts
			if (activeForm != null)
				OnProvideCustomMenu(activeForm, activeForm.MenuItems);
		}
	}
}
