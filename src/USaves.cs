using System.IO;
using UnityEngine;

/// <summary>
/// Keeps each user's save data, by user ID, in a file under the persistent data path.
/// </summary>
public class USaves
{
	static string PathFor(string id)
	{
		string folder = Path.Combine(Application.persistentDataPath, "Saves");
		Directory.CreateDirectory(folder);
		return Path.Combine(folder, id + ".sav");
	}

	public static void Save(string id, byte[] data, System.Action<byte[]> callback)
	{
		File.WriteAllBytes(PathFor(id), data);
		callback(data);
	}

	/// <summary>
	/// Calls back with the saved bytes, or with none when the user has no save yet.
	/// </summary>
	public static void Load(string id, System.Action<byte[]> callback)
	{
		string path = PathFor(id);
		callback(File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
	}
}
