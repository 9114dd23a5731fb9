/// <summary>
/// 账号只能由字母、数字和下划线组成
/// </summary>
public static class AccountValidator
{
    /// <summary>
    /// Null, empty, spaces and letters outside ASCII, such as 'é', all return false, because each
    /// UTF-16 char must be in a-z, A-Z, 0-9 or be '_'.
    /// </summary>
    public static bool IsValidAccount(string account)
    {
        if (string.IsNullOrEmpty(account))
            return false;
        foreach (char c in account)
        {
            bool ok = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_';
            if (!ok)
                return false;
        }
        return true;
    }
}
