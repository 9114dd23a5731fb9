/*
 * Calls a Java helper class, bound once in the static constructor, to test for and read files by
 * path; FileExist counts any positive return as present.
 */
using UnityEngine;

public static class AndroidFileReader
{
	static AndroidJavaClass assetHelper = null;

    static AndroidFileReader()
	{
		assetHelper = new AndroidJavaClass("com.DrasaVan.Utils.AssetHelper");
	}

	public static bool FileExist(string path)
	{
		int c = assetHelper.CallStatic<int>("FileExist", path);
		return c > 0;
	}

	public static byte[] ReadFile(string path)
	{
		return assetHelper.CallStatic<byte[]>("ReadFile", path);
	}
}
