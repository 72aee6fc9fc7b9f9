// Stands in for the localisation package's Language and LanguageCode (src/LocalizationSettings.cs
// belongs to the same package). Get looks a key up in the current language's sheet; a key the sheet
// lacks reads as the key itself; Has answers whether the sheet holds the key.
// Sheet format: the text asset Resources "Languages/<CODE>" (e.g. Languages/EN.txt), loaded through
// UnityEngine.Resources.Load; one entry a line as key=value (split at the first '='); empty lines and
// lines starting with '#' are skipped; "\n" in a value reads as a line break. No sheet ships now: with
// no sheet every key reads as itself and Has answers false.
using System.Collections.Generic;
using UnityEngine;

public enum LanguageCode
{
	EN
}

public static class Language
{
	static LanguageCode current = LanguageCode.EN;
	static Dictionary<string, string> sheet;

	public static LanguageCode CurrentLanguage() { return current; }

	static Dictionary<string, string> Sheet
	{
		get
		{
			if (sheet == null)
			{
				sheet = new Dictionary<string, string>();
				TextAsset asset = Resources.Load("Languages/" + current) as TextAsset;
				if (asset != null)
				{
					foreach (string raw in asset.text.Split('\n'))
					{
						string line = raw.TrimEnd('\r');
						int eq = line.IndexOf('=');
						if (line.Length == 0 || line[0] == '#' || eq <= 0) continue;
						sheet[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
					}
				}
			}
			return sheet;
		}
	}

	public static string Get(string key)
	{
		string value;
		return key != null && Sheet.TryGetValue(key, out value) ? value : key;
	}

	public static bool Has(string key) { return key != null && Sheet.ContainsKey(key); }
}
