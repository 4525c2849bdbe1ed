/*
 * The tests walk a new player through the first-login guide by tapping named objects and reading
 * their Text components. They check PersonalInfo, the guide panels and the highlight positions.
 * Step taps and then waits 0.1 s, and it fails with the path when nothing was there to tap.
 * ToSettlement replays the whole guided round, and ToBindDialog goes on from there to the WeChat
 * bind prompt that later tests start from. Harness gives each start a fresh device and data folder
 * unless they are passed in. The last test builds its own scene to check test.cs's two highlights.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// The first-login guide (BeginnersGuideCtl, GamePlay_Dark, Guide_7/8, GameOverPanel_New's bind) and test.cs's highlight.
public class GuideTests
{
    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    static string Txt(Player p, string path) => p.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// The pattern match makes a missing object count as not shown instead of throwing.
    /// </summary>
    static bool Shown(Player p, string path) => p.Find(path) is GameObject go && go.activeInHierarchy;

    static void Step(Player p, string path)
    {
        Assert.True(p.Tap(path), path);
        p.Wait(0.1f);
    }

    /// <summary>From a new player's menu through the guided round to its settlement.</summary>
    static void ToSettlement(Player p)
    {
        // Each "Block1" picks up the offered block and the next cell places it on the marked cell.
        // Guide_6 and Guide_8 then dismiss the end prompts.
        foreach (string path in new[] { "Guide_0", "Guide_1", "StartGameBtn", "Block1", "Cell_7_3", "Block1", "Cell_5_0", "Block1", "Cell_3_0", "Guide_6", "Guide_8" })
        {
            Step(p, path);
        }
        p.Wait(1);
    }

    /// <summary>Takes the single settlement reward; a player not bound to WeChat is then asked to bind.</summary>
    static void ToBindDialog(Player p)
    {
        ToSettlement(p);
        Step(p, "Bg/CloseBtn");
        p.Wait(1);
        Step(p, "RedEnvelopeVessel/btn_Receive");
        p.Wait(0.5f);
        // The dialog asks whether to bind WeChat, which withdrawal and cloud saves need.
        Assert.Equal("玩家提现和云存档需要绑定微信，是否进行绑定", Txt(p, "DialogOKCancel/Bg/ContentTxt"));
    }

    [Fact]
    public void MenuShowsTheGuide_StartOpensTheGuidedRoundForFree()
    {
        Player p = Harness.Start();
        Assert.True(Info.IsFirstLogin);
        Assert.Equal(GuideText.Text_1, Txt(p, "Guide_0/Bg/Text"));
        // On the first login the menu plays the guide's music and is not yet the main panel.
        Assert.Equal("background22", BackgroundMusic.Instance.GetComponent<AudioSource>().clip.name);
        Assert.False(Info.IsMainPanel);
        Step(p, "Guide_0");
        Assert.False(Shown(p, "Guide_0"));
        Assert.Equal(GuideText.Text_2, Txt(p, "Guide_1/Bg/Text"));
        // Moving StartGameBtn to a known spot shows that Guide_1 puts Highlight1 exactly on it.
        p.Find("StartGameBtn").GetComponent<RectTransform>().position = new Vector3(540, 1900, 0);
        Step(p, "Guide_1");
        Assert.Equal(GuideText.Text_3, Txt(p, "Guide_2/Bg/Text"));
        Assert.Equal(new Vector3(540, 1900, 0), p.Find("GuideMask/Highlight1").GetComponent<RectTransform>().position);
        Assert.False(Shown(p, "GuideMask/Highlight2"));

        Step(p, "StartGameBtn");
        // The guided round costs no stamina: it stays at the full 5.
        Assert.Equal(5, Info.CurHealth);
        Assert.False(Shown(p, "Guide_2"));
        Assert.True(Shown(p, "GamePlay_Dark"));
        // The menu's UIManager is hidden while the guided round runs under GamePlay_Dark.
        Assert.False(p.Find("UIManager").activeSelf);
        Assert.Equal(GuideText.Text_4, Txt(p, "Guide_3/Bg/Text"));
    }

    [Fact]
    public void GuidedRound_LeadsThroughThreeClears_ToTheLostRound()
    {
        Player p = Harness.Start();
        Step(p, "Guide_0");
        Step(p, "Guide_1");
        Step(p, "StartGameBtn");
        GamePlay g = GamePlay.Instance;
        // "□" marks the cell where the guide wants the block placed.
        Assert.Equal("□", Txt(p, "Cell_7_3"));
        Step(p, "Block1");
        Assert.Equal(GuideText.Text_5, Txt(p, "Guide_3/Bg/Text"));
        Assert.True(Shown(p, "GuideMask/Highlight2"));
        // A tap on any other cell places nothing.
        Step(p, "Cell_0_1");   // not the marked cell
        Assert.False(g.IsFilled(0, 1));
        Step(p, "Cell_7_3");
        // Placing on the marked cell completes row 7, so even cell (7, 0) is empty afterwards.
        Assert.False(g.IsFilled(7, 0));   // row 7 cleared
        Assert.Equal(GuideText.Text_6, Txt(p, "Guide_4/Bg/Text"));
        Step(p, "Block1");
        Assert.Equal(GuideText.Text_7, Txt(p, "Guide_4/Bg/Text"));
        Step(p, "Cell_5_0");
        Assert.True(Shown(p, "continuousTra"));
        Assert.Equal(GuideText.Text_8, Txt(p, "Guide_5/Bg/Text"));
        Step(p, "Block1");
        Step(p, "Cell_3_0");
        Assert.True(Shown(p, "multi_RowTra"));
        Assert.Equal(GuideText.Text_10, Txt(p, "Guide_6/Bg/Text"));

        Step(p, "Guide_6");
        // After Guide_6 the second offered block is a full 3 by 3 square, written row by row.
        Assert.Equal("###/###/###", g.Offered[1].ToString());
        Assert.Equal(GuideText.Text_11, Txt(p, "Guide_8/Bg/Text"));
        Step(p, "Guide_8");
        Assert.False(Shown(p, "Guide_8"));
        Assert.True(Shown(p, "GameOver_New"));
        Assert.Equal("87", Txt(p, "Bg/Point/PointText"));
    }

    [Fact]
    public void Settlement_ShowsGuide7_CancelBindEndsTheGuide_NextStartIsNotFirst()
    {
        // A fixed device id and data folder let the restart below reopen the same saved player.
        string device = "guide-" + Guid.NewGuid().ToString("N");
        string data = Path.Combine(Path.GetTempPath(), "unitydata-" + device);
        Player p = Harness.Start(device, data);
        ToSettlement(p);
        // Guide_7 is not up at once on the settlement; it appears after the 1.2 s wait.
        Assert.False(Shown(p, "Guide_7/Bg/Text"));
        p.Wait(1.2f);
        Assert.Contains("3次复活", Txt(p, "Guide_7/Bg/Text"));   // ResurrectionNum 1 + ADResurrectionNum 2
        Step(p, "Bg/CloseBtn");
        // The double button offers 100 red envelope coins.
        Assert.Equal("领取100红包币", Txt(p, "btn_DoubleReceive/Text"));
        p.Wait(1);
        // This class does not redirect the console, so the log is captured only around the bind
        // dialog and restored in the finally.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Step(p, "RedEnvelopeVessel/btn_Receive");
            p.Wait(0.5f);
            Step(p, "CancelBtn");
        }
        finally
        {
            Console.SetOut(console);
        }
        // Cancelling the bind still records the event, ends the guide and returns to the menu.
        Assert.Contains("[Tracking] setEvent event_2", log.ToString());
        Assert.False(Info.IsFirstLogin);
        Assert.True(p.Find("UIManager").activeSelf);
        Assert.Null(p.Find("GamePlay_Dark"));
        Assert.Null(p.Find("Guide_7"));
        Assert.Equal(5, Info.CurHealth);

        p.Wait(1);
        p = Harness.Start(device, data);
        Assert.False(Info.IsFirstLogin);
        Assert.True(p.Find("UIManager").activeSelf);
        Assert.Null(p.Find("Guide_0"));
    }

    [Fact]
    public void DoubledByAd_TheBindDialogWaitsForTheVideoCoinDialog()
    {
        Player p = Harness.Start();
        ToSettlement(p);
        Step(p, "Bg/CloseBtn");
        p.Wait(1);
        Step(p, "RedEnvelopeVessel/btn_DoubleReceive");
        p.Wait(0.5f);
        // Doubling by ad first shows an auto-closing dialog for one video coin. The bind prompt
        // follows only after it, within 2 s.
        Assert.Equal("获得一个视频币", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
        p.Wait(2);
        Assert.Equal("玩家提现和云存档需要绑定微信，是否进行绑定", Txt(p, "DialogOKCancel/Bg/ContentTxt"));
    }

    [Fact]
    public void BindWeChat_NewEndsTheGuide_KnownAccountReloadsIntoIt()
    {
        // A new code each run makes the first bind create a new WeChat account with unionid
        // "union-" plus the code, as checked below.
        string code = "wx-guide-" + Guid.NewGuid().ToString("N");
        Environment.SetEnvironmentVariable("WECHAT_CODE", code);
        try
        {
            Player p = Harness.Start();
            ToBindDialog(p);
            Step(p, "OKBtn");
            p.Wait(1);
            Assert.False(Info.IsFirstLogin);
            Assert.Equal("union-" + code, Info.Unionid);
            Assert.True(p.Find("UIManager").activeSelf);
            Assert.Null(p.Find("GamePlay_Dark"));
            string known = Info.UserID;

            // A second start on a fresh device is a different guest. Binding the same code then
            // finds the known account and reloads it, which needs the longer 4 s wait.
            p = Harness.Start();
            Assert.NotEqual(known, Info.UserID);
            ToBindDialog(p);
            Step(p, "OKBtn");
            p.Wait(4);
            Assert.Equal(known, Info.UserID);
            Assert.False(Info.IsFirstLogin);
            Assert.True(p.Find("UIManager").activeSelf);
            Assert.Null(p.Find("GamePlay_Dark"));
            Assert.Null(p.Find("Guide_7"));
        }
        finally
        {
            // The variable is cleared so later tests don't bind with this code.
            Environment.SetEnvironmentVariable("WECHAT_CODE", null);
        }
    }

    [Fact]
    public void TestScene_HighlightsItsTwoTargets()
    {
        // Builds a bare scene: a Canvas, two targets with set positions and sizes, and a holder
        // carrying GuideController and test. One frame runs their startup.
        EngineHost.Reset();
        new GameObject("Canvas").AddComponent<Canvas>();
        GameObject a = new GameObject("A"), b = new GameObject("B");
        a.GetComponent<RectTransform>().position = new Vector3(100, 200, 0);
        a.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 60);
        b.GetComponent<RectTransform>().position = new Vector3(300, 400, 0);
        b.GetComponent<RectTransform>().sizeDelta = new Vector2(70, 80);
        GameObject holder = new GameObject("test");
        holder.AddComponent<GuideController>();
        test t = holder.AddComponent<test>();
        t.game = a;
        t.game1 = b;
        EngineHost.Frame(0.1f);

        // The guide mask is created under the Canvas, with one highlight for each target.
        Transform mask = GameObject.Find("Canvas").transform.Find("GuideMask");
        Assert.True(mask.gameObject.activeSelf);
        foreach ((string name, GameObject target) in new[] { ("Highlight1", a), ("Highlight2", b) })
        {
            RectTransform h = mask.Find(name).GetComponent<RectTransform>();
            Assert.True(h.gameObject.activeSelf);
            Assert.Equal(target.GetComponent<RectTransform>().position, h.position);
            Assert.Equal(target.GetComponent<RectTransform>().sizeDelta, h.sizeDelta);
        }
    }
}
