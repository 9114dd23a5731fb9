public class LocalVerison : SingletonScriptable<LocalVerison>
{
    protected override void AfterCreate()
    {
        if (ConfigVersion < 1)
        {
            ConfigVersion = 1;

        }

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


    public int LocalMainVersion
    {
        set { LocalPrefs.SetInt("mainVersion", value); }
        get { return LocalPrefs.GetInt("mainVersion"); }
    }

    public int LocalSubVersion
    {
        set { LocalPrefs.SetInt("subVersion", value); }
        get { return LocalPrefs.GetInt("subVersion"); }
    }

    public int LocalMacroVersion
    {
        set { LocalPrefs.SetInt("macroVersion", value); }
        get { return LocalPrefs.GetInt("macroVersion"); }
    }

    public int BackMainVersion
    {
        set { LocalPrefs.SetInt("BackMainVersion", value); }
        get { return LocalPrefs.GetInt("BackMainVersion"); }
    }

    public int BackSubVersion
    {
        set { LocalPrefs.SetInt("BackSubVersion", value); }
        get { return LocalPrefs.GetInt("BackSubVersion"); }
    }

    public int BackMacroVersion
    {
        set { LocalPrefs.SetInt("BackMacroVersion", value); }
        get { return LocalPrefs.GetInt("BackMacroVersion"); }
    }

    public int ConfigVersion
    {
        set { LocalPrefs.SetInt("ConfigVersion", value); }
        get { return LocalPrefs.GetInt("ConfigVersion"); }
    }
}
