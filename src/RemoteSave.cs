using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The player's save in the cloud store. The store is not reached here: its stand-in is a
/// key/value file, RemoteSave.txt in the data folder, read on first use and written by Save.
/// </summary>
public static class RemoteSave
{
	private static Dictionary<string, string> values;
	private static string loadedFrom;

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "RemoteSave.txt"); }
	}

	private static Dictionary<string, string> Values
	{
		get
		{
			if (values == null || loadedFrom != FilePath)
			{
				loadedFrom = FilePath;
				values = new Dictionary<string, string>();
				if (FileHelper.FileExists(loadedFrom))
				{
					foreach (string line in FileHelper.ReadAllText(loadedFrom).Split('\n'))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				}
			}
			return values;
		}
	}

	public static void SetValue(string key, string value)
	{
		Values[key] = value;
	}

	public static void SetValue(string key, int value)
	{
		Values[key] = value.ToString();
	}

	public static string LoadString(string key)
	{
		string value;
		return Values.TryGetValue(key, out value) ? value : string.Empty;
	}

	/// <summary>
	/// 0 for a key never saved or not a number.
	/// </summary>
	public static int LoadInt(string key)
	{
		int value;
		int.TryParse(LoadString(key), out value);
		return value;
	}

	/// <summary>
	/// Sends the values to the store.
	/// </summary>
	public static void Save()
	{
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> kv in Values)
		{
			lines.Add(kv.Key + "\t" + kv.Value);
		}
		FileHelper.WriteAllText(FilePath, string.Join("\n", lines.ToArray()));
	}
}
