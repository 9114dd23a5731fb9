/// <summary>
/// 服务器返回的错误码 (ObjPackage.errorCode)
/// </summary>
public static class CommonErrors
{
	public const int Success = 0;

	// 负数错误码只交给 onError, 不提示
	public static bool ShouldShowError(int code)
	{
		return code > 0;
	}

	// 错误码本身就是本地化的键
	public static string GetErrorString(int code)
	{
		return Localization.instance.Get(code.ToString());
	}
}
