/// <summary>
/// Scopes local preference storage to the current user. Each key is prefixed with the user name and
/// passed to LocalPrefs, so the same key name holds separate values per user. The user name itself
/// is stored under a fixed, unprefixed key. SetCurrentUser or LoadCurrentUser should run first, or
/// keys get an empty prefix. Nothing is written to disk until SaveToDisk.
/// </summary>
public static class LocalPlayerData
{
    static string currentUserName = string.Empty;
    static string currentUserKey = "currentUser";

    public static string CurrentUserName
    {
        get { return currentUserName; }
    }

    public static void SetCurrentUser(string userName)
    {
        currentUserName = userName;
        LocalPrefs.SetString(currentUserKey, userName);
    }

    public static bool LoadCurrentUser()
    {
        currentUserName = LocalPrefs.GetString(currentUserKey, string.Empty);
        // Returns false both when nothing was stored and when LocalPrefs rejected the stored
        // entry, since both give an empty name.
        return !string.IsNullOrEmpty(currentUserName);
    }

    static string GetKey(string key)
    {
        // With user p1 and key gold this gives p1_gold; with no user loaded it gives _gold.
        return string.Format("{0}_{1}", currentUserName, key);
    }

    public static void SetInt(string key, int value)
    {
        LocalPrefs.SetInt(GetKey(key), value);
    }

    public static void SetFloat(string key, float value)
    {
        LocalPrefs.SetFloat(GetKey(key), value);
    }

    public static void SetBool(string key, bool value)
    {
        LocalPrefs.SetBool(GetKey(key), value);
    }

    public static void SetString(string key, string value)
    {
        LocalPrefs.SetString(GetKey(key), value);
    }

    static int GetInt(string key)
    {
        return LocalPrefs.GetInt(GetKey(key));
    }

    public static int GetInt(string key, int defVal)
    {
        // HasKey only checks that the entry is present. If the entry exists but fails LocalPrefs'
        // check, this returns LocalPrefs' fallback of 0 rather than defVal.
        if (HasKey(key))
        {
            return GetInt(key);
        }
        return defVal;
    }

    static float GetFloat(string key)
    {
        return LocalPrefs.GetFloat(GetKey(key));
    }

    public static float GetFloat(string key, float defVal)
    {
        if(HasKey(key))
        {
            return GetFloat(key);
        }
        return defVal;
    }


    static bool GetBool(string key)
    {
        return LocalPrefs.GetBool(GetKey(key));
    }


    public static bool GetBool(string key, bool defVal)
    {
        if (HasKey(key))
        {
            return GetBool(key);
        }
        return defVal;
    }

    public static string GetString(string key)
    {
        return LocalPrefs.GetString(GetKey(key));
    }

    public static string GetString(string key, string defVal)
    {
        if(HasKey(key))
        {
            return GetString(key);
        }
        return defVal;
    }

    public static void SetObj<T>(string key, T val)
    {
        LocalPrefs.SetObj<T>(GetKey(key), val);
    }

    public static bool GetObj<T>(string key, out T val)
    {
        return LocalPrefs.GetObj(GetKey(key), out val);
    }

    public static bool HasKey(string key)
    {
        return LocalPrefs.HasKey(GetKey(key));
    }

    public static void DeleteKey(string key)
    {
        LocalPrefs.DeleteKey(GetKey(key));
    }

    public static void SaveToDisk()
    {
        LocalPrefs.SaveToDisk();
    }
}
