/*
 * Resolves text keys against a language file that is read lazily on the first lookup and kept in
 * one dictionary; keys it lacks come back unchanged.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 多语言文字。语言文件（ResourceManager.LoadLanguage）每行 "key = value"，"//" 开头为注释，
/// value 里的 \n 为换行。找不到的 key 原样返回。
/// </summary>
public class Localization : SingletonBehaviour<Localization>
{
	/// <summary>
	/// 语言文件名，同 LanguageCode 的名字
	/// </summary>
	public string language = "hans";

	private Dictionary<string, string> dict;

	public string Get(string key)
	{
		// Load leaves dict null while no ResourceManager exists, so a later call retries; a
		// missing file still leaves an empty dict, so it is not read again.
		if (dict == null)
			Load();
		string val;
		if (key != null && dict != null && dict.TryGetValue(key, out val))
			return val;
		return key;
	}

	/// <summary>
	/// 还没有 ResourceManager 时不读，下次再试
	/// </summary>
	private void Load()
	{
		ResourceManager res = SingletonBehaviour<ResourceManager>.instance;
		if (res == null)
			return;
		dict = new Dictionary<string, string>();
		if (!res.LanguageExist(language))
			return;
		byte[] bytes = res.LoadLanguage(language);
		if (bytes == null)
			return;
		foreach (string line in Encoding.UTF8.GetString(bytes).Split('\n'))
		{
			string l = line.Trim();
			int eq = l.IndexOf('=');
			// Skips lines with no '=' or with nothing before it; a repeated key keeps its last
			// value.
			if (l.StartsWith("//") || eq <= 0)
				continue;
			dict[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}
}
