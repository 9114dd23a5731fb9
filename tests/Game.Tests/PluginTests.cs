using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game's own code over the plugin stand-ins: PlayerPrefs with their tamper check, the Java bridges.</summary>
public class PluginTests : GameTest
{
    [Fact]
    public void LocalPrefsRefusesAValueWhoseCheckWasChanged()
    {
        LocalPrefs.SetInt("Zone", 3);
        PlayerPrefs.SetString("Zone_encryption_check", "0");
        Assert.Equal(-1, LocalPrefs.GetInt("Zone", -1));
    }

    [Fact]
    public void ShippedFilesAreReadThroughTheAssetPlugin()
    {
        string path = Path.Combine(Application.persistentDataPath, "notice.txt");
        File.WriteAllText(path, "hello");
        Assert.Equal("hello", MyStrHelper.ReadAssetStr(path, false));
        Assert.False(AndroidFileReader.FileExist(path + ".missing"));
    }
}
