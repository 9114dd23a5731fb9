using System;
using System.Collections.Generic;

/// <summary>
/// Enumeration through an explicit enumerator instead of foreach, which AOT compilers handle badly for
/// value-type enumerators.
/// </summary>
public static class AOTSafe
{
	public static void Foreach<T>(this IEnumerable<T> source, Action<T> action)
	{
		IEnumerator<T> e = source.GetEnumerator();
		try
		{
			while (e.MoveNext())
			{
				action(e.Current);
			}
		}
		finally
		{
			e.Dispose();
		}
	}
}
