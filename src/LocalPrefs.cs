/*
 * Wraps PlayerPrefs so that each value written through it gets companion check entries, and a read
 * returns a fallback when those entries do not match. Each Set stores the value under key, then
 * SaveEncrypt picks one of the keys entries at random. It stores that entry's index under
 * key_used_key and an MD5 hash under key_encryption_check. Each Get recomputes the hash from the
 * stored index and compares. SetObj and GetObj do the same for objects serialised to JSON strings.
 */
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public static class LocalPrefs
{
    const string privateKey = "PLACEHOLDER_PRIVATE_KEY";
    static readonly string[] keys = 
    {
        "PLACEHOLDER_KEY_1",
        "PLACEHOLDER_KEY_2",
        "PLACEHOLDER_KEY_3"
    };

    static void SaveEncrypt<T>(string key, T val)
    {
        // The hash covers the key name, the runtime type name, privateKey and the chosen entry, so
        // a value written as one type and read as another gives a different hash.
        string typeName = val.GetType().Name;
        // Scales Random.value by the array length and floors it to get an index; for example 0.5
        // times 3 floors to 1.
        int keyIndex = (int)Mathf.Floor(Random.value * keys.Length);
        string randKey = keys[keyIndex];
        string md5 = LocalUtils.Utils.Md5(key + "_" + typeName + "_" + privateKey + "_" + randKey);
        PlayerPrefs.SetString(key + "_encryption_check", md5);
        PlayerPrefs.SetInt(key + "_used_key", keyIndex);
    }

    static bool CheckEncrypt<T>(string key, T val)
    {
        string typeName = val.GetType().Name;
        // A missing index reads as 0, so this lookup still finds an entry and the HasKey test
        // below decides the result.
        int keyIndex = PlayerPrefs.GetInt(key + "_used_key");
        string randKey = keys[keyIndex];
        string md5 = LocalUtils.Utils.Md5(key + "_" + typeName + "_" + privateKey + "_" + randKey);

        if (!PlayerPrefs.HasKey(key + "_encryption_check"))
        {
            return false;
        }

        
        string storeVal = PlayerPrefs.GetString(key + "_encryption_check");

        return storeVal == md5;
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        SaveEncrypt(key, value);
    }

    public static void SetBool(string key, bool value)
    {
        // Booleans are stored and checked as Int32 1 or 0, so GetBool reads them as ints and
        // treats only 1 as true.
        int boolInt = value ? 1 : 0;
        PlayerPrefs.SetInt(key, boolInt);
        SaveEncrypt(key, boolInt);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        SaveEncrypt(key, value);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        SaveEncrypt(key, value);
    }

    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    public static bool GetBool(string key)
    {
        return GetBool(key, false);
    }

    public static float GetFloat(string key)
    {
        return GetFloat(key, 0f);
    }

    public static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public static int GetInt(string key, int defaultValue)
    {
        int value = PlayerPrefs.GetInt(key);

        // When the check fails, the stored value is ignored, whether the key is missing or the
        // value was written to PlayerPrefs without SaveEncrypt.
        if(!CheckEncrypt(key, value))
        {
            return defaultValue;
        }

        return value;
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        int value = PlayerPrefs.GetInt(key);

        if (!CheckEncrypt(key, value))
        {
            return defaultValue;
        }

        return value == 1;
    }

    public static float GetFloat(string key, float defaultValue)
    {
        float value = PlayerPrefs.GetFloat(key);

        if (!CheckEncrypt(key, value))
        {
            return defaultValue;
        }


        return value;
    }

    public static string GetString(string key, string defaultValue)
    {
        string value = PlayerPrefs.GetString(key);

        if (!CheckEncrypt(key, value))
        {
            return defaultValue;
        }

        return value;
    }

    public static void SetObj<T>(string key, T value)
    {
        string jsonObj = JsonWriter.Serialize(value);
        PlayerPrefs.SetString(key, jsonObj);
        SaveEncrypt(key, jsonObj);
    }

    public static bool GetObj<T>(string key, out T val)
    {
        string jsonObj = PlayerPrefs.GetString(key);

        if(!CheckEncrypt(key, jsonObj))
        {
            val = default(T);
            return false;
        }

        val = JsonReader.Deserialize<T>(jsonObj);
        return true;
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        // Also removes the two companion entries, so a later Set starts with no stale index or
        // hash.
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.DeleteKey(key + "_encryption_check");
        PlayerPrefs.DeleteKey(key + "_used_key");
    }

    public static void SaveToDisk()
    {
        PlayerPrefs.Save();
    }
}
