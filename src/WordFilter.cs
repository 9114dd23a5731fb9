/*
 * Checks and masks text against words loaded once, in the static constructor, from the index
 * column of the dirtyWords table. IsValid rejects text that contains any listed word;
 * FilterInvalid replaces each listed word it finds with the same number of asterisks.
 */
using System;

public static class WordFilter
{
	static string[] dirtyWords;

	static WordFilter()
	{
		IResTable table = ResTableContainer.GetTable("dirtyWords");
		dirtyWords = table.GetCol("index");
	}

	public static bool IsValid(string word)
	{
		for (var i = dirtyWords.Length - 1; i >= 0; i--)
		{
			if (word.Contains(dirtyWords[i]))
			{
				return false;
			}
		}
		return true;
	}

	public static string FilterInvalid(string word)
	{
		for (var i = dirtyWords.Length - 1; i >= 0; i--)
		{
			var start = word.IndexOf(dirtyWords[i]);
			var length = dirtyWords[i].Length;
			if (start >= 0)
			{
				// Replace covers every occurrence of the matched text, not only the first one
				// IndexOf found; a four-letter word becomes ****.
				word = word.Replace(word.Substring(start, length), new string('*', length));
			}
		}
		return word;
	}
}
