using System;
using System.Collections;
using System.IO;

namespace Rendario.Utility
{
	/// <summary>
	/// The program's users, each with its data, kept in one binary file: the number of users,
	/// then for each one its name and its data as IUserData.SaveTo writes it.
	/// </summary>
	public abstract class AccountManagerBase
	{
		private string usersFile;
		private string activeUser;
		// name -> IUserData
		protected Hashtable users = new Hashtable();

		public AccountManagerBase(string usersFile)
		{
			this.usersFile = usersFile;
		}

		/// <summary>
		/// The user names in alphabetical order.
		/// </summary>
		public string[] Names
		{
			get
			{
				ArrayList names = new ArrayList(users.Keys);
				names.Sort();
				return (string[])names.ToArray(typeof(string));
			}
		}

		public string ActiveUser
		{
			get { return activeUser; }
			set { activeUser = value; }
		}

		/// <summary>
		/// The active user's data; null when no such user.
		/// </summary>
		public IUserData ActiveUserData
		{
			get
			{
				if (activeUser == null)
					return null;
				return (IUserData)users[activeUser];
			}
		}

		public bool UserExists(string name)
		{
			return users.ContainsKey(name);
		}

		/// <summary>
		/// Adds a user with empty data and saves the users.
		/// </summary>
		public void AddUser(string name)
		{
			users[name] = CreateEmptyUserDataObject();
			SaveUsers();
		}

		/// <summary>
		/// Reads the users file; without one there are no users.
		/// </summary>
		public void LoadUsers()
		{
			users.Clear();
			if (!File.Exists(usersFile))
				return;
			BinaryReader reader = new BinaryReader(new FileStream(usersFile, FileMode.Open, FileAccess.Read));
			try
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string name = reader.ReadString();
					IUserData data = CreateEmptyUserDataObject();
					data.LoadFrom(reader);
					users[name] = data;
				}
			}
			finally
			{
				reader.Close();
			}
		}

		public void SaveUsers()
		{
			BinaryWriter writer = new BinaryWriter(new FileStream(usersFile, FileMode.Create));
			try
			{
				string[] names = Names;
				writer.Write(names.Length);
				foreach (string name in names)
				{
					writer.Write(name);
					((IUserData)users[name]).SaveTo(writer);
				}
			}
			finally
			{
				writer.Close();
			}
		}

		/// <summary>
		/// A new data object of the program's kind, filled by LoadFrom or left empty for a new
		/// user.
		/// </summary>
		protected abstract IUserData CreateEmptyUserDataObject();
	}
}
