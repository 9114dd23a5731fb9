/// <summary>
/// 音乐、音效开关，保存在本机
/// </summary>
public static class MusicSetting
{
    /// <summary>
    /// The keys store the off state, so a missing key reads as false and both music and sound start
    /// on.
    /// </summary>
    const string MusicKey = "Music_OFF";
    const string SoundKey = "Sound_OFF";

    public static bool Music_OFF
    {
        get { return LocalPrefs.GetBool(MusicKey, false); }
        set { LocalPrefs.SetBool(MusicKey, value); }
    }

    public static bool Sound_OFF
    {
        get { return LocalPrefs.GetBool(SoundKey, false); }
        set { LocalPrefs.SetBool(SoundKey, value); }
    }
}
