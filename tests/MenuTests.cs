/*
 * Checks the main menu against the game server's GameState, reached through the ServerSide
 * helpers. Tests seed an account's level, balance, modules or saved client content on the server,
 * then restart the client with the same DEVICE_ID so it logs in again. They assert on the widgets,
 * red dots and PersonalInfo fields that the login fills. Day-bound data is placed on fixed server
 * days with OnServerDay. Environment variables switch the server address, review mode and the
 * WeChat code, and each is put back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// The server's side of a player, read and seeded through the stand-in's GameState.
static class ServerSide
{
    /// <summary>
    /// Finds the server account behind the client's current token, so it follows whichever account
    /// the last Harness.Start or WeChat switch logged into. Tests assign its fields to seed what
    /// the next login reads.
    /// </summary>
    public static Account Me() => Harness.State.ByToken(ClientNET.Instance.Token);

    /// <summary>
    /// Builds a form for calling GameState handlers directly. ToDictionary throws if a key is
    /// repeated.
    /// </summary>
    public static IFormCollection Form(params (string key, string value)[] fields) =>
        new FormCollection(fields.ToDictionary(f => f.key, f => new StringValues(f.value)));

    /// <summary>A guest registered on the server alone, e.g. a friend who came by an invite link.</summary>
    public static Account Register(string device, string inviteId = "")
    {
        // AnonymousRegister returns an object, so the reply is serialized with System.Text.Json
        // and reparsed as a JsonNode to read data.TokenID, which then looks up the new account.
        var reply = JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(Harness.State.AnonymousRegister(Form(("device_no", device), ("invite_id", inviteId)))));
        return Harness.State.ByToken((string)reply["data"]["TokenID"]);
    }

    /// <summary>Saved client data of a returning player (no guide), changed by set.</summary>
    public static string Content(Action<ClientGameData> set = null)
    {
        // The defaults describe a returning player: all sound options on, five health, and a quit
        // time of now. set runs after them, so it can override any field before the data is turned
        // into the saved string.
        var d = new ClientGameData { MusicIsOn = true, SoundIsOn = true, ShokIsOn = true, CurHealth = 5, LastQuitTime = TimeManager.GetNowTimeInt() };
        set?.Invoke(d);
        return DataManipulation.SaveString(d);
    }

    /// <summary>
    /// Returns null instead of throwing when the path finds nothing.
    /// </summary>
    public static string Text(this Player p, string path) => p.Find(path)?.GetComponent<Text>().text;
    /// <summary>
    /// A button's red dot is taken to be its first child, so true means that child is active.
    /// </summary>
    public static bool Dot(this Player p, string button) => p.Find(button).transform.GetChild(0).gameObject.activeSelf;
}

// The main menu.
public class MenuTests
{
    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    static int Today => TimeManager.GetNowTimeDayInt();

    /// <summary>Runs with the server's clock on a day of its own (ranks are kept by day), then puts it back.</summary>
    static void OnServerDay(DateTime day, Action action)
    {
        // Keeps the previous clock function and restores it in finally, so a failing action cannot
        // leave later tests on the fixed day.
        var now = Harness.State.Now;
        Harness.State.Now = () => day;
        try { action(); }
        finally { Harness.State.Now = now; }
    }

    [Fact]
    public void MenuShowsProfileBalanceStaminaAndTheDayTopFive()
    {
        var p = Harness.Start();
        var me = ServerSide.Me();
        me.Red = 1234;
        me.Level = 2;
        me.Content = ServerSide.Content(d => d.curExp = 20);
        OnServerDay(new DateTime(2002, 2, 2, 12, 0, 0), () =>
        {
            // Six other guests score 700 - i * 100 for i = 1..6, that is 600 down to 100. This
            // player posts nothing. The restart happens on that same day, so the menu reads this
            // board; only the top five, 600 to 200, are shown, which leaves out the 100.
            for (int i = 1; i <= 6; i++)
                Harness.State.RankV1(ServerSide.Register("menu-top-" + Guid.NewGuid().ToString("N")), ServerSide.Form(("score", (700 - i * 100).ToString())));
            p = Harness.Start(Environment.GetEnvironmentVariable("DEVICE_ID"));
        });
        Assert.Equal(me.Name, p.Text("UpBg/PlayerInfo/NameText"));
        Assert.Equal("等级：2", p.Text("UpBg/PlayerInfo/LevelText"));
        // Level 2 with curExp 20 is expected to fill the experience bar to a quarter, compared to
        // three decimal places.
        Assert.Equal(0.25f, p.Find("ExpBg/ExpBar").GetComponent<Image>().fillAmount, 3);
        Assert.Equal("UserIcon", p.Find("IconBg/Icon").GetComponent<Image>().sprite.name);
        Assert.Equal("1234", p.Text("UpBg/Image/BagRedText"));
        Assert.Equal("5", p.Text("UpBg/HP/HealthTxt"));
        // Expected prize labels for places one to five, in order.
        string[] money = { "3.00", "2.00", "1.00", "0.50", "0.50" };
        for (int i = 0; i < 5; i++)
        {
            Assert.StartsWith("游客", p.Text($"SmallRank/Top{i + 1}Item/Info/NameText"));
            Assert.Equal((600 - i * 100).ToString(), p.Text($"SmallRank/Top{i + 1}Item/Info/PointText"));
            Assert.Equal(money[i], p.Text($"SmallRank/Top{i + 1}Item/Red/MoneyText"));
        }
    }

    [Fact]
    public void DailyResetsCountLoginDaysClearOldSignInsRefillTheWheelAndAreReadBack()
    {
        var p = Harness.Start();
        string device = Environment.GetEnvironmentVariable("DEVICE_ID");
        var me = ServerSide.Me();
        // The first login has written the Task module with today's date, one login day and seven
        // daily new-player task saves.
        var task = JsonConvert.DeserializeObject<TaskData>(me.Modules["Task"]);
        Assert.Equal((Today, 1, 7), (task.TaskTime, task.PlayerLoginDayCount, task.DailyNewPlayerDayTaskSaves.Count));
        Assert.Equal(Today.ToString(), me.Modules["LoginTime"]);
        Assert.Equal(10, UIToolsTip.GetString(ref Info.PrizeWheelCount));

        // Last seen yesterday, with a sign-in eight days old and today's counters spent.
        task.TaskTime = Today - 1;
        // Both the client's TaskTime and the server's LoginTime are set one day back, so the next
        // start counts a new day.
        me.Modules["Task"] = JsonConvert.SerializeObject(task);
        me.Modules["LoginTime"] = (Today - 1).ToString();
        me.Modules["Singin"] = JsonConvert.SerializeObject(new SingInData { SignInList = new List<int> { TimeManager.GetNextDayTime(-8) } });
        me.Content = ServerSide.Content(d => { d.PrizeWheelCount = 0; d.ShowRewardCount = 3; d.ShowNativeCount = 4; });
        p = Harness.Start(device);
        // Restarting on a new day raises the login-day count from 1 to 2, both in the client and
        // in the server's Task module. It also empties the old sign-in list in both places,
        // refills the wheel to 10 and zeroes both show counters.
        Assert.Equal((Today, 2), (Info.taskData.TaskTime, Info.taskData.PlayerLoginDayCount));
        Assert.Equal(2, JsonConvert.DeserializeObject<TaskData>(me.Modules["Task"]).PlayerLoginDayCount);
        Assert.Empty(Info.singInDatas.SignInList);
        Assert.Empty(JsonConvert.DeserializeObject<SingInData>(me.Modules["Singin"]).SignInList);
        Assert.True(p.Dot("SigninBtn"));
        Assert.Equal(10, UIToolsTip.GetString(ref Info.PrizeWheelCount));
        Assert.Equal((0, 0), (Info.ShowRewardCount, Info.ShowNativeCount));
        Assert.Equal(Today.ToString(), me.Modules["LoginTime"]);

        // Going to the background saves the refill; a second start the same day reads it back
        // and counts no new day. A sign-in two days old is kept.
        p.Pause();
        // Gives the save sent on pause time to reach the server before the sign-in module is
        // overwritten and the client restarts.
        p.Wait(1);
        me.Modules["Singin"] = JsonConvert.SerializeObject(new SingInData { SignInList = new List<int> { TimeManager.GetNextDayTime(-2) } });
        p = Harness.Start(device);
        // The count stays 2 because TaskTime already equals today. With one sign-in kept, the
        // sign-in dot is still lit.
        Assert.Equal(2, Info.taskData.PlayerLoginDayCount);
        Assert.Equal(10, UIToolsTip.GetString(ref Info.PrizeWheelCount));
        Assert.Single(Info.singInDatas.SignInList);
        Assert.True(p.Dot("SigninBtn"));
    }

    [Fact]
    public void RedDotsLightForClaimableTasksLastRankPrizesTheWheelAndTheTimedPack()
    {
        var p = Harness.Start();
        // A fresh guest has wheel spins but nothing claimable in tasks or past ranks, so only the
        // wheel dot is lit.
        Assert.True(p.Dot("LucktWheelBtn"));
        Assert.False(p.Dot("TaskBtn"));
        Assert.False(p.Dot("RankBtn"));
        Assert.False(p.Dot("SmallRankBtn"));

        // Level 2 meets the day-1 task "等级达到2级"; first place on the server's yesterday has a prize to claim.
        var me = ServerSide.Me();
        me.Level = 2;
        // Scoring alone on one fixed day puts this player first there. Restarting with the server
        // clock on the following day makes that day the last finished period, whose prize lights
        // both rank dots.
        OnServerDay(new DateTime(2002, 3, 3, 12, 0, 0), () => Harness.State.RankV1(me, ServerSide.Form(("score", "100"))));
        OnServerDay(new DateTime(2002, 3, 4, 12, 0, 0), () => p = Harness.Start(Environment.GetEnvironmentVariable("DEVICE_ID")));
        Assert.True(p.Dot("TaskBtn"));
        Assert.True(p.Dot("RankBtn"));
        Assert.True(p.Dot("SmallRankBtn"));

        Assert.False(p.Find("CDPackBtn/Reddot").activeSelf);
        // Sixty-two seconds on the menu are enough for the timed pack to turn claimable: its dot
        // turns on and its label changes.
        p.Wait(62);
        Assert.True(p.Find("CDPackBtn/Reddot").activeSelf);
        Assert.Equal("领取", p.Text("CDPackBtn/Text"));
    }

    [Fact]
    public void UnderReviewTheRewardRankInviteAndWithdrawEntriesAreHidden()
    {
        // This version code starts the client in review mode, as IsExamine shows. The variable is
        // cleared in finally so later starts run normally.
        Environment.SetEnvironmentVariable("APP_VERSION_CODE", "101");
        try
        {
            var p = Harness.Start();
            Assert.True(Info.IsExamine);
            string screen = p.Screen();
            // Screen() returns a text dump of the screen. Each reward, rank, invite and withdraw
            // entry is checked to be absent by name, while the start button is listed and the
            // profile button is listed as off.
            foreach (var entry in new[] { "SigninBtn", "LucktWheelBtn", "TaskBtn", "WithdrawRedBtn", "InviteBtn", "CDPackBtn", "RankBtn", "AddGroupBtn", "SmallRank", "BroadcastPanel" })
                Assert.DoesNotContain(entry, screen);
            Assert.Contains("StartGameBtn [button]", screen);
            Assert.Contains("PlayerInfo [button](off)", screen);
            // In review mode the balance icon uses the gold sprite.
            Assert.Equal("Gold_C", p.Find("UpBg/Image/RedImg").GetComponent<Image>().sprite.name);
        }
        finally { Environment.SetEnvironmentVariable("APP_VERSION_CODE", null); }
    }

    [Fact]
    public void TheLampShowsTheServersNoticesInTurnOnTheMenu()
    {
        var p = Harness.Start();
        // The expected notices come from calling the server's Lamp handler directly, so the test
        // does not depend on their wording.
        var notices = JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(Harness.State.Lamp(ServerSide.Me(), ServerSide.Form())))["data"].AsArray();
        Assert.Equal((string)notices[0], p.Text("BroadcastPanel/Bg/Text"));
        // Each notice stays five seconds. After a further five seconds per notice the lamp has run
        // through the whole list and hides its panel.
        p.Wait(5);
        Assert.Equal((string)notices[1], p.Text("BroadcastPanel/Bg/Text"));
        p.Wait(5 * notices.Count);
        Assert.False(p.Find("BroadcastPanel").activeSelf);
    }

    [Fact]
    public void MusicPlaysAsAskedAndTheProfileTogglesSwitchMusicSoundAndVibration()
    {
        var p = Harness.Start();
        var music = BackgroundMusic.Instance.GetComponent<AudioSource>();
        Assert.Equal("background22", music.clip.name); // first login: the guide's music
        var me = ServerSide.Me();
        // Saving returning-player content and restarting skips the guide, so the menu music plays
        // instead.
        me.Content = ServerSide.Content();
        p = Harness.Start(Environment.GetEnvironmentVariable("DEVICE_ID"));
        music = BackgroundMusic.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("background", music.clip.name);

        Assert.True(p.Tap("PlayerInfo"));
        p.Wait(1);
        Assert.Equal(me.Name, p.Text("UesrInfoPanel/Bg/Top/UserName"));
        Assert.Equal("等级：1", p.Text("Bg/Top/UserLevel"));
        Assert.Equal("ID:" + me.UserId, p.Text("Bg/Top/UserID"));
        Assert.Equal("0", p.Text("Bg/Top/RedPackNum"));
        Assert.Equal("UserIcon", p.Find("Bg/Top/IconMask/UserIcon").GetComponent<Image>().sprite.name);

        // Each toggle flips its PersonalInfo flag at once: the music stops, the sound source is
        // muted, and vibration is switched off.
        p.Tap("Bg/Music/Toggle");
        Assert.False(Info.MusicIsOn);
        Assert.False(music.isPlaying);
        p.Tap("Bg/Sound/Toggle");
        Assert.False(Info.SoundIsOn);
        Assert.True(AudioManager.instance.GetComponent<AudioSource>().mute);
        p.Tap("Bg/Shok/Toggle");
        Assert.False(Info.ShokIsOn);
        p.Tap("UesrInfoPanel/Bg/CloseBtn");
        Assert.False(p.Find("UesrInfoPanel").activeSelf);

        // The menu shown again keeps the music off until it is switched back on.
        UIManager.Instance.gameObject.SetActive(false);
        // Hiding and reopening the menu runs its open path again. The music must stay stopped
        // because MusicIsOn is false, and only the toggle starts it.
        UIManager.Instance.Open();
        Assert.False(music.isPlaying);
        p.Tap("PlayerInfo");
        p.Tap("Bg/Music/Toggle");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void AddGroupOpensTheQRCodePanelAndCloses()
    {
        var p = Harness.Start();
        Assert.True(p.Tap("AddGroupBtn"));
        p.Wait(1);
        Assert.True(p.Find("AddGroupPanel").activeSelf);
        // The panel shows the sprite already held in PersonalInfo, and closing it returns the menu
        // to the main-panel state.
        Assert.Same(Info.QRCodeSpr, p.Find("AddGroupPanel/Bg/QRCode").GetComponent<Image>().sprite);
        Assert.NotNull(Info.QRCodeSpr);
        Assert.True(p.Tap("AddGroupPanel/Bg/CloseBtn"));
        Assert.False(p.Find("AddGroupPanel").activeSelf);
        Assert.True(Info.IsMainPanel);
    }

    [Fact]
    public void BindingWeChatKeepsANewAccountAndSwitchesToAKnownOne()
    {
        // A fresh code per run means no earlier account is bound to this WeChat. The server's
        // unionid is expected to be the code with a union- prefix.
        string code = "wx-bind-" + Guid.NewGuid().ToString("N");
        Environment.SetEnvironmentVariable("WECHAT_CODE", code);
        try
        {
            var p = Harness.Start();
            var me = ServerSide.Me();
            var menu = UIManager.Instance;
            p.Tap("PlayerInfo");
            Assert.True(p.Tap("UesrInfoPanel/Bg/Top/ReceiveBtn"));
            Assert.Equal("玩家提现和云存档需要绑定微信，是否进行绑定", p.Text("DialogOKCancel/Bg/ContentTxt"));
            Assert.Equal("绑定微信", p.Text("DialogOKCancel/Bg/TitleTxt"));
            p.Tap("DialogOKCancel/Bg/OKBtn");
            p.Wait(2);
            Assert.Equal("union-" + code, me.Unionid);
            Assert.Equal(me.Unionid, Info.Unionid);
            // Binding a WeChat that is new to the server keeps the same menu instance, with no
            // account switch.
            Assert.Same(menu, UIManager.Instance);

            // Another guest binding the same WeChat goes over to its account.
            p = Harness.Start();
            // A second Harness.Start without a device logs in as another guest. Binding the same
            // code finds the first account, so the client takes its token and name, and the bind
            // button is then disabled.
            p.Tap("PlayerInfo");
            p.Tap("UesrInfoPanel/Bg/Top/ReceiveBtn");
            p.Tap("DialogOKCancel/Bg/OKBtn");
            p.Wait(4);
            Assert.Equal(me.Token, ClientNET.Instance.Token);
            Assert.Equal(me.Name, p.Text("UpBg/PlayerInfo/NameText"));
            p.Tap("PlayerInfo");
            Assert.False(p.Find("UesrInfoPanel/Bg/Top/ReceiveBtn").GetComponent<Button>().interactable);
        }
        finally { Environment.SetEnvironmentVariable("WECHAT_CODE", null); }
    }

    [Fact]
    public void EntryButtonsShareAThrottleAndAFailedRankRequestSaysSo()
    {
        var p = Harness.Start();
        // Opening the invite panel starts the shared throttle, so the rank tap right after it
        // opens nothing.
        Assert.True(p.Tap("InviteBtn"));
        p.Wait(1);
        p.Tap("RecruitPanel/Bg/CloseBtn");
        p.Tap("RankBtn");
        p.Wait(1);
        Assert.Null(p.Find("RankingPanel_New"));

        // Waiting more than two seconds lets the throttle pass, so this rank tap sends its
        // request. The request fails against the broken address and shows the no-data message
        // without opening the panel.
        Thread.Sleep(2100);
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");
        try
        {
            p.Tap("RankBtn");
            p.Wait(1);
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER", Harness.Url); }
        Assert.Equal("暂无排行榜数据", p.Text("DialogAutoClose/Bg/ContentTxt"));
        Assert.Null(p.Find("RankingPanel_New"));
    }
}
