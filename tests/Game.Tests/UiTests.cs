using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>A main window for the tests; its prefab carries it, so UIController takes it as the window's manager.</summary>
public class TestMainUIManager : UIManager
{
    public int goClicks;

    void OnGoClick(GameObject sender) { goClicks++; }
}

/// <summary>A recycling list of numbers, one "ui_item_testrow" label a row.</summary>
public class TestRowList : ScrollList<int>
{
    protected override string PrefabName { get { return "ui_item_testrow"; } }
    protected override Type ItemType { get { return typeof(UILabel); } }
    protected override void BindValue(int val, GameObject obj) { obj.GetComponent<UILabel>().text = val.ToString(); }
}

/// <summary>
/// The window system as the game starts it (InitManager → InitScene), with a test main window and list row beside
/// the shipped prefabs.
/// </summary>
public class UiTests : GameTest
{
    static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
    {
        ["ui_win_testmain"] = @"{""components"": [{""type"": ""UIPanel""}, {""type"": ""TestMainUIManager"", ""hideTopWindow"": true}],
            ""children"": [{""name"": ""Go"", ""components"": [{""type"": ""BoxCollider""}, {""type"": ""UIEvent""}]}]}",
        ["ui_item_testrow"] = @"{""components"": [{""type"": ""UILabel"", ""width"": 200, ""height"": 40}]}",
    };

    readonly string data = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>Boots the game, then makes the test window the main one, as entering the game does.</summary>
    UIController OpenMain(string mainWindow)
    {
        Directory.CreateDirectory(data);
        Boot(data, Prefabs);
        UIController ui = SingletonBehaviour<UIController>.instance;
        ui.ResetMain(mainWindow);
        Engine.Run(1f);
        return ui;
    }

    public override void Dispose()
    {
        base.Dispose();
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    [Fact]
    public void AClickReachesTheHandlerOfTheCurrentWindowOnly()
    {
        UIController ui = OpenMain("ui_win_testmain");
        TestMainUIManager main = Assert.IsType<TestMainUIManager>(ui.uiManager);
        Assert.True(UICamera.Click(GameObject.Find("Go")));
        Assert.Equal(1, main.goClicks);

        bool closed = false;
        ui.ShowWindow(main.gameObject, "ui_win_notice", new object[] { (Action)(() => closed = true) });
        Engine.Run(1f);
        Assert.IsType<noticeUIManager>(ui.uiManager);
        // The main window is still shown under the notice, but its buttons no longer reach it.
        Assert.True(UICamera.Click(GameObject.Find("Go")));
        Assert.Equal(1, main.goClicks);

        Assert.True(UICamera.Click(GameObject.Find("CloseBtn")));
        Engine.Run(1f);
        Assert.True(closed);
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ReturnBackShowsThePreviousWindowAgain()
    {
        UIController ui = OpenMain("ui_win_testmain");
        UIManager main = ui.uiManager;
        ui.ShowWindow(main.gameObject, "ui_win_notice", null);
        Engine.Run(1f);
        GameObject notice = ui.uiManager.gameObject;
        ui.ReturnBack(notice);
        Engine.Run(1f);
        Assert.Same(main, ui.uiManager);
        Assert.True(main.gameObject.activeInHierarchy);
        Assert.True(notice == null);

        // TransTo destroys the old window: going back builds it again from its prefab.
        ui.TransTo(main.gameObject, "ui_win_notice", null);
        Engine.Run(1f);
        Assert.True(main == null);
        ui.ReturnBack(ui.uiManager.gameObject);
        Engine.Run(1f);
        Assert.IsType<TestMainUIManager>(ui.uiManager);
        Assert.Equal("ui_win_testmain", ui.uiManager.gameObject.name);
        Assert.True(ui.uiManager.gameObject.activeInHierarchy);
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AListKeepsAFewRowsAndRebindsThemAsItScrolls()
    {
        OpenMain("ui_win_testmain");
        GameObject view = new GameObject("view");
        UIPanel panel = view.AddComponent<UIPanel>();
        panel.baseClipRegion = new Vector4(0, -30, 200, 100);
        UIScrollView scroll = view.AddComponent<UIScrollView>();
        GameObject gridObj = new GameObject("grid");
        gridObj.transform.parent = view.transform;
        UIGrid grid = gridObj.AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 40;
        TestRowList list = view.AddComponent<TestRowList>();
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, () => list.UpdateList(new List<int>(System.Linq.Enumerable.Range(0, 20))), "ui_item_testrow");
        Engine.Run(0.5f);
        Assert.Equal(5, gridObj.transform.childCount);

        for (int i = 0; i < 10; i++) scroll.MoveRelative(new Vector3(0, 40, 0));
        Assert.Equal(5, gridObj.transform.childCount);
        // The view now shows rows 10 to 12; the five slots hold 9 to 13, each at its own row's place.
        List<int> shown = new List<int>();
        foreach (Transform row in gridObj.transform)
        {
            int val = int.Parse(row.GetComponent<UILabel>().text);
            Assert.Equal(-40 * val, row.localPosition.y);
            shown.Add(val);
        }
        shown.Sort();
        Assert.Equal(new[] { 9, 10, 11, 12, 13 }, shown);
    }

    [Fact]
    public void AnAlertClosesBeforeItsButtonRunsItsAction()
    {
        UIController ui = OpenMain("ui_win_testmain");
        GameObject window = AlertView.instance.transform.Find("Window").gameObject;
        Assert.False(window.activeSelf);
        int cancels = 0;
        // The sure action opens a one-button warning in the same view, as chained prompts do.
        ui.uiManager.ShowAlertView("title", "buy?", "no", () => cancels++, "yes",
            () => ui.uiManager.ShowWarning("title", "done", "ok", null));
        Assert.Equal("buy?", GameObject.Find("alertview/Window/Content").GetComponent<UILabel>().text);
        Assert.True(UICamera.Click(GameObject.Find("alertview/Window/Sure")));
        Assert.True(window.activeSelf);
        Assert.Equal("done", GameObject.Find("alertview/Window/Content").GetComponent<UILabel>().text);
        Assert.Null(GameObject.Find("alertview/Window/Cancel"));
        Assert.Equal(0, cancels);
    }
}
