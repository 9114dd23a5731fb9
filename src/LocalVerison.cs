/// <summary>
/// Keeps version numbers in LocalPrefs as a singleton asset: three local version parts, three back
/// version parts and a config version, each property with its own key. AfterCreate seeds any group
/// that reads below 1 with 1.0.0, or with 1 for the config version.
/// </summary>
public class LocalVerison : SingletonScriptable<LocalVerison>
{
    protected override void AfterCreate()
    {
        // Missing keys and entries failing the LocalPrefs check both read as 0, so this also
        // reseeds rejected values.
        if (ConfigVersion < 1)
        {
            ConfigVersion = 1;

        }

        // Resetting the main part also zeroes sub and macro, so a reseeded group reads 1.0.0 even
        // if stale parts remained.
        if(LocalMainVersion < 1)
        {
            LocalMainVersion = 1;
            LocalSubVersion = 0;
            LocalMacroVersion = 0;

        }

        if (BackMainVersion < 1)
        {
            BackMainVersion = 1;
            BackSubVersion = 0;
            BackMacroVersion = 0;
        }
    }

    protected override void OnDestroy() { }


    public uint LocalMainVersion
    {
        set { LocalPrefs.SetInt("mainVersion", (int)value); }
        // The uint is stored through an int cast; a value above int.MaxValue is stored as a
        // negative int and reads back as the same uint.
        get { return (uint)LocalPrefs.GetInt("mainVersion"); }
    }

    public uint LocalSubVersion
    {
        set { LocalPrefs.SetInt("subVersion", (int)value); }
        get { return (uint)LocalPrefs.GetInt("subVersion"); }
    }

    public uint LocalMacroVersion
    {
        set { LocalPrefs.SetInt("macroVersion", (int)value); }
        get { return (uint)LocalPrefs.GetInt("macroVersion"); }
    }

    public uint BackMainVersion
    {
        set { LocalPrefs.SetInt("BackMainVersion", (int)value); }
        get { return (uint)LocalPrefs.GetInt("BackMainVersion"); }
    }

    public uint BackSubVersion
    {
        set { LocalPrefs.SetInt("BackSubVersion", (int)value); }
        get { return (uint)LocalPrefs.GetInt("BackSubVersion"); }
    }

    public uint BackMacroVersion
    {
        set { LocalPrefs.SetInt("BackMacroVersion", (int)value); }
        get { return (uint)LocalPrefs.GetInt("BackMacroVersion"); }
    }

    public int ConfigVersion
    {
        set { LocalPrefs.SetInt("ConfigVersion", value); }
        get { return LocalPrefs.GetInt("ConfigVersion"); }
    }
}
