using System.IO;

namespace Rendario.Utility
{
	/// <summary>
	/// A user's data, stored after the user's name in the users file.
	/// </summary>
	public interface IUserData
	{
		void LoadFrom(BinaryReader br);
		void SaveTo(BinaryWriter bw);
	}
}
