/*
 * Boots the game on the server's shipped data and checks the first screens through the
 * controller's current window manager and their labels. The first test closes the notice that
 * covers the start window, then expects the zone choice and no logged exception. The second boots
 * with only mobile data and records the server's request lines, expecting the background download
 * check only after WiFi turns on. ReachHelper's flags are static, so that test sets them before
 * booting and puts them back in finally for later tests.
 */
using System.Collections.Generic;
using System.IO;
using com.DrasaVan.Reachability;
using UnityEngine;
using Xunit;

/// <summary>
/// The boot with the shipped data (Assets/, the server's stubs/GameServer/data): InitManager builds everything, the
/// start window comes up with the notice over it, and closing the notice logs in and shows the zone choice.
/// </summary>
public class StartTests : GameTest
{
    [Fact]
    public void BootShowsTheNoticeOverTheStartWindowAndClosingItLogsIn()
    {
        Boot(Path.Combine(RepoRoot, "stubs", "GameServer", "data"));

        // The notice is the current manager, while the start window's objects under it are already
        // built.
        Assert.IsType<noticeUIManager>(SingletonBehaviour<UIController>.instance.uiManager);
        string notice = File.ReadAllText(Path.Combine(RepoRoot, "Assets", "LocalResource.bundle", "Config", "notice.txt"));
        Assert.Equal(notice, Label("ui_win_notice/Content"));
        Assert.NotNull(GameObject.Find("ui_win_start/U9Login/LoginGame"));
        Assert.NotEmpty(Label("ui_win_start/NameLabel"));

        Assert.True(UICamera.Click(GameObject.Find("ui_win_notice/CloseBtn")));
        // Two seconds of frames let the login finish before the start window is checked.
        Engine.Run(2f);

        Assert.IsType<startUIManager>(SingletonBehaviour<UIController>.instance.uiManager);
        Assert.Equal("一区", Label("ui_win_start/Zone/zoneName"));
        Assert.Equal("流畅", Label("ui_win_start/Zone/ZoneStatus"));
        Assert.Null(GameObject.Find("ui_win_start/U9Login"));
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void WithoutWiFiTheBackgroundDownloadWaitsAndAsksWhenWiFiComes()
    {
        // Set before Boot so the boot already sees a mobile-only network.
        ReachHelper.WiFi = false;
        ReachHelper.Mobile = true;
        try
        {
            Boot(Path.Combine(RepoRoot, "stubs", "GameServer", "data"));
            List<string> served = new List<string>();
            // Only requests from here on are recorded, and the lock keeps the server's log calls
            // and the test's reads of the list apart.
            Server.Log = line => { lock (served) served.Add(line); };
            Engine.Run(1f);
            Assert.DoesNotContain(served, l => l.Contains("update/checkDownloadBack"));
            // The download check must show up within one second of WiFi coming back, with no other
            // step from the test.
            ReachHelper.WiFi = true;
            Engine.Run(1f);
            Assert.Contains(served, l => l.Contains("update/checkDownloadBack"));
        }
        finally
        {
            ReachHelper.WiFi = true;
            ReachHelper.Mobile = false;
        }
    }
}
