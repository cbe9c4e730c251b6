// Stand-in for PreviewLabs.PlayerPrefs, a third-party Unity asset: the values live in memory and
// Flush writes them to one text file in Application.persistentDataPath, read back on first use.
using System.Collections.Generic;
using System.IO;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> s_values = new Dictionary<string, string>();
		private static string s_path;

		private static string FilePath
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// Reads the file again whenever the data path has changed since the last read.
		private static Dictionary<string, string> Values
		{
			get
			{
				if (s_path != FilePath)
				{
					s_path = FilePath;
					s_values = new Dictionary<string, string>();
					if (File.Exists(s_path))
					{
						foreach (string line in File.ReadAllLines(s_path))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
					}
				}
				return s_values;
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			return Values.TryGetValue(key, out value) ? System.Convert.ToInt32(value) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString();
		}

		// null for a key that was never set
		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static void Flush()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values)
				lines.Add(pair.Key + "\t" + pair.Value);
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, lines);
		}
	}
}
