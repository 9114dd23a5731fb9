/*
 * Tests mail and chat on NGUI grids. Rows takes a grid's active children in child order, and Texts
 * reads one named label from each row. Assertions compare those arrays with the server data.
 * Server edits go through the callback to EnterMain, as JSON node changes or whole answers, and
 * the Served log shows which requests went out.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Mail (list, reading, attachments) and chat, from the main window on the shipped prefabs, tables and server data.
/// </summary>
public class MailChatTests : GameTest
{
    /// <summary>The active rows of a list grid, top first.</summary>
    static List<Transform> Rows(string grid)
    {
        Transform t = GameObject.Find(grid).transform;
        // Inactive children are skipped, so hidden rows are not counted as entries.
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(r => r.gameObject.activeSelf).ToList();
    }

    static string[] Texts(string grid, string label)
    {
        // Every returned row must carry the named child, or the lookup fails.
        return Rows(grid).Select(r => r.Find(label).GetComponent<UILabel>().text).ToArray();
    }

    const string MailGrid = "ui_win_mailmain/List/Grid", ChatGrid = "ui_win_chat/ChatArea/Grid";

    [Fact]
    public void MailListOpensOnTheNoticesAndMarksTheUnread()
    {
        EnterMain();
        Assert.True(Click("Mail"));
        Engine.Run(2f);
        Assert.IsType<mailmainUIManager>(Window);
        Assert.Equal(new[] { "停机维护补偿", "新区开启" }, Texts(MailGrid, "Title"));
        // No abstract: the row shows the content.
        Assert.Equal(new[] { "各位主公：一区已于今晚八点完成维护，感谢大家的耐心等待。", "二区今日开启" }, Texts(MailGrid, "Abs"));
        // Only the first notice is unread, and each tab carries a hint while it holds unread mail.
        Assert.Equal(new[] { true, false }, Rows(MailGrid).Select(r => r.Find("Unread").gameObject.activeSelf));
        Assert.NotNull(GameObject.Find("Tabs/GongGao/Hint"));
        Assert.NotNull(GameObject.Find("Tabs/JiangLi/Hint"));

        Assert.True(Click("Tabs/JiangLi"));
        Engine.Run(1f);
        Assert.Equal(new[] { "等级奖励" }, Texts(MailGrid, "Title"));
    }

    [Fact]
    public void ReadingAMailShowsItsTextAndMarksItsRowRead()
    {
        EnterMain();
        Click("Mail");
        Engine.Run(2f);
        // Clicking the row object opens the detail after the readMail request.
        Assert.True(UICamera.Click(Rows(MailGrid)[0].gameObject));
        Engine.Run(2f);
        Assert.Contains(Served, l => l.StartsWith("200 readMail"));
        Assert.IsType<maildetailUIManager>(Window);
        Assert.Equal("各位主公：一区已于今晚八点完成维护，感谢大家的耐心等待。", Label("ui_win_maildetail/Detail"));
        Assert.Equal("系统", Label("ui_win_maildetail/Sender"));

        Assert.True(Click("ui_win_maildetail/Close"));
        Engine.Run(2f);
        Assert.IsType<mailmainUIManager>(Window);
        // Back on the list, row 0's unread mark and the notices tab's hint are gone, while the
        // reward tab keeps its hint.
        Assert.False(Rows(MailGrid)[0].Find("Unread").gameObject.activeSelf);
        Assert.Null(GameObject.Find("Tabs/GongGao/Hint"));
        Assert.NotNull(GameObject.Find("Tabs/JiangLi/Hint"));
    }

    [Fact]
    public void TakingTheAttachmentsShowsThemAndTheServersValues()
    {
        // Only the reward mail: the list opens on its tab, and once it is rewarded no mail is left to hint at.
        EnterMain(() =>
        {
            // Removing index 0 twice drops the first two mails and leaves only the reward mail.
            Change("syncMainInfo", o => { o["mails"]["mails"].AsArray().RemoveAt(0); o["mails"]["mails"].AsArray().RemoveAt(0); });
            // The detail answer carries two attachments: 100 gold and 3 loudspeakers.
            Answer("readMail", "{\"type\":\"PlayerMailDetail\",\"obj\":{\"id\":3,\"mailType\":2,\"isPersonal\":true,\"status\":1,"
                + "\"deadline\":4102444800000,\"attachements\":[{\"ItemId\":\"money_gold\",\"ItemNum\":100},{\"ItemId\":\"item_xiaohao_xiaolaba\",\"ItemNum\":3}]}}");
        });
        Assert.NotNull(GameObject.Find("ui_win_main/Mail/Hint"));
        Click("Mail");
        Engine.Run(2f);
        Assert.Equal(new[] { "等级奖励" }, Texts(MailGrid, "Title"));
        UICamera.Click(Rows(MailGrid)[0].gameObject);
        Engine.Run(2f);
        Assert.Equal(new[] { "100", "3" }, Texts("ui_win_maildetail/Attachs", "Count"));

        Assert.True(Click("ui_win_maildetail/Attach"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 clickMailAttachement"));
        const string items = "ui_win_receiveditemview/List/Grid";
        Assert.Equal(new[] { "元宝", "小喇叭" }, Texts(items, "Name"));
        Assert.Equal(new[] { "100", "3" }, Texts(items, "Count"));
        Assert.Equal("已领取", Label("ui_win_maildetail/Attach/Label"));
        Assert.False(Click("ui_win_maildetail/Attach"));
        // The count is read from HttpWrapper's package data, so the attachments reached the bag
        // and not only the view.
        Assert.Equal(8, SingletonBehaviour<HttpWrapper>.instance.GetPackageItem("item_xiaohao_xiaolaba").count);

        Click("ui_win_maildetail/Close");
        Engine.Run(2f);
        Click("ui_win_mailmain/Close");
        Engine.Run(3f);
        // Gold reads 620 once both windows close, 100 above the 520 the pay tests read on the
        // unchanged main window.
        Assert.Equal("620", Label("ui_win_main/Gold/Label"));
        Assert.Null(GameObject.Find("ui_win_main/Mail/Hint"));
    }

    [Fact]
    public void ChatShowsTheServersLinesSpeaksAndChoosesAHead()
    {
        EnterMain();
        Assert.True(Click("Liaotian"));
        Engine.Run(2f);
        Assert.IsType<chatUIManager>(Window);
        Assert.Equal(new[] { "关羽迷", "赵云" }, Texts(ChatGrid, "Sender"));
        // Row object names tell the sides apart: other players' lines use the left layout, the
        // player's own line uses the plain one.
        Assert.Equal(new[] { "ui_win_chat_detail_left", "ui_win_chat_detail" }, Rows(ChatGrid).Select(r => r.name));

        GameObject.Find("ui_win_chat/Input").GetComponent<UIInput>().value = "大家好";
        Assert.True(Click("ui_win_chat/Speak"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 doChat"));
        Assert.Equal("大家好", Texts(ChatGrid, "Content").Last());
        // A sent line clears the input.
        Assert.Equal("", GameObject.Find("ui_win_chat/Input").GetComponent<UIInput>().value);

        Assert.True(Click("ui_win_chat/ChangeLogo"));
        Engine.Run(1f);
        List<Transform> heads = Rows("ui_win_chat/Heads/Grid");
        Assert.Equal(new[] { "wujiang_guanyu", "wujiang_zhangfei" }, heads.Select(h => h.GetComponent<ChatHeadProp>().wujiangId));
        Assert.Equal(new[] { "head_guanyu", "head_zhangfei" }, heads.Select(h => h.Find("Head").GetComponent<UISprite>().spriteName));
        // Choosing the second head sends the choice, after which the heads panel is closed.
        Assert.True(UICamera.Click(heads[1].gameObject));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 chooseChatHead"));
        Assert.Null(GameObject.Find("ui_win_chat/Heads"));
        Assert.Equal("张角", Texts(ChatGrid, "Sender").Last());
    }

    [Theory]
    [InlineData(5, "")]
    [InlineData(0, "大家好")]
    public void SpeakingWithoutTextOrLoudspeakerSendsNothing(int loudspeakers, string text)
    {
        // Sets the loudspeaker count in the main sync's packageItems to the theory's value. First
        // throws if that item is missing.
        EnterMain(() => Change("syncMainInfo", o => o["packageItems"].AsArray().First(i => (string)i["itemId"] == "item_xiaohao_xiaolaba")["count"] = loudspeakers));
        Click("Liaotian");
        Engine.Run(2f);
        GameObject.Find("ui_win_chat/Input").GetComponent<UIInput>().value = text;
        Assert.True(Click("ui_win_chat/Speak"));
        Engine.Run(1f);
        // Contains rather than StartsWith, so a doChat line with any status would fail the test.
        Assert.DoesNotContain(Served, l => l.Contains("doChat"));
        // Only the two server lines remain in the grid.
        Assert.Equal(2, Rows(ChatGrid).Count);
        // Without a loudspeaker the player is told to buy one; an empty line is simply not sent.
        GameObject alert = GameObject.Find("alertview/Window/Content");
        // The alert is expected only with no loudspeakers. With 5 loudspeakers and empty text no
        // alert object exists, so both sides are null.
        Assert.Equal(loudspeakers == 0 ? "小喇叭不足，无法发言" : null, alert == null ? null : alert.GetComponent<UILabel>().text);
    }
}
