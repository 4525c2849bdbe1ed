/*
 * Tests the leaderboard panels against the game server, with the server clock moved onto fixed
 * days of 2001. Other players register and score over HTTP, while the client's own score goes
 * through ClientNET. ScoresYesterday restarts the client on the following day so past-period
 * prizes appear in the menu, LastRankPanel and SmallRankingPanel. xUnit builds a new instance for
 * each test, so every test gets its own device id, data folder and WeChat code. The constructor
 * sets the code, and Dispose clears it and restores the clock that At saved on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// Leaderboards, past ranks and their prizes. Each test plays on its own days of 2001, so the
// shared server's day and week boards hold only its own scores.
public class RankTests : IDisposable
{
    /// <summary>
    /// The real clock function, captured by the first At call. It stays null if the clock was never
    /// moved.
    /// </summary>
    Func<DateTime> realNow;
    /// <summary>
    /// Unique per instance, so the device, its data folder and the WeChat code never match another
    /// test's account.
    /// </summary>
    readonly string device = "rank-" + Guid.NewGuid().ToString("N");
    readonly string dataDir;

    public RankTests()
    {
        // Passing this folder to Harness.Start keeps the saved token between starts, so restarting
        // logs back into the same account.
        dataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unitydata-" + device);
        Environment.SetEnvironmentVariable("WECHAT_CODE", "wx-" + device);
    }

    public void Dispose()
    {
        // Restores only when At ran, so a test that never moved the clock leaves the shared one
        // alone.
        if (realNow != null) Harness.State.Now = realNow;
        Environment.SetEnvironmentVariable("WECHAT_CODE", null);
    }

    /// <summary>Moves the server's clock (after a Harness.Start); Dispose puts it back.</summary>
    void At(DateTime when)
    {
        // ??= keeps the first captured clock, so a later At in the same test cannot save an
        // already fixed clock as the real one.
        realNow ??= Harness.State.Now;
        Harness.State.Now = () => when;
    }

    /// <summary>Another player, registered and scoring through the server's own endpoints.</summary>
    static void Other(int score)
    {
        // Goes through the HTTP endpoints with a random device, so each call creates a new guest
        // with exactly one score. The blocking Result calls keep registration before scoring.
        using var http = new HttpClient();
        var reg = http.PostAsync(Harness.Url + "/api/wxApp/AnonymousRegister",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["device_no"] = Guid.NewGuid().ToString("N") })).Result;
        string token = JsonDocument.Parse(reg.Content.ReadAsStringAsync().Result).RootElement.GetProperty("data").GetProperty("TokenID").GetString();
        var req = new HttpRequestMessage(HttpMethod.Post, Harness.Url + "/api/user/rank")
        { Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["score"] = score.ToString() }) };
        // The rank endpoint is called with the registration's token as a bearer header. A
        // non-success status fails the test at once.
        req.Headers.Add("Authorization", "Bearer " + token);
        Assert.True(http.Send(req).IsSuccessStatusCode);
    }

    /// <summary>The player's own score, sent as a finished round sends it.</summary>
    static void MyScore(Player p, int score)
    {
        // Stays null if the callback has not run within the half-second wait, and Assert.True
        // fails on null as well as on false.
        bool? ok = null;
        ClientNET.Instance.UpdateUserScorc(score, d => ok = d.result);
        p.Wait(0.5f);
        Assert.True(ok);
    }

    /// <summary>Scores on a past day, then the game started again (saved token) on the next day.</summary>
    Player ScoresYesterday(DateTime day, int mine, params int[] others)
    {
        Player p = Harness.Start(device, dataDir);
        At(day);
        foreach (int s in others) Other(s);
        // A zero score means the player posts nothing and stays off that day's board.
        if (mine > 0) MyScore(p, mine);
        // Moving to the next day and starting again with the same device and folder makes the
        // given day the last finished period.
        At(day.AddDays(1));
        return Harness.Start(device, dataDir);
    }

    /// <summary>
    /// On uses activeInHierarchy, so an object counts as hidden when any parent is inactive. Txt
    /// throws if the path finds nothing.
    /// </summary>
    static string Txt(Player p, string path) => p.Find(path).GetComponent<Text>().text;
    static bool On(Player p, string path) => p.Find(path).activeInHierarchy;

    [Fact]
    public void Rank_preview_shows_day_week_and_all_boards_with_prizes_the_pool_bar_and_history()
    {
        Player p = Harness.Start(device, dataDir);
        At(new DateTime(2001, 1, 10, 12, 0, 0));
        Other(900); Other(800); Other(700);
        MyScore(p, 500);
        Assert.True(p.Tap("SmallRank/Button"));
        p.Wait(1);
        const string bg = "RankingPanel_New/Bg/";
        Assert.True(On(p, "RankingPanel_New"));
        // Others at 900, 800 and 700 plus this player's 500 give four day rows. The top row marks
        // its place with the Ranking_1 sprite and no number, while row four shows its number on
        // the Yellow sprite. The player's own row repeats place 4 with the fourth-place 0.5元
        // prize.
        Assert.Equal(4, p.Find(bg + "DayCenter/Viewport/Content").transform.childCount);
        Assert.Equal("", Txt(p, "DayCenter/Viewport/Content/Rank_1/RankTxt"));
        Assert.Equal("Ranking_1", p.Find("DayCenter/Viewport/Content/Rank_1").GetComponent<Image>().sprite.name);
        Assert.Equal("分数:900", Txt(p, "DayCenter/Viewport/Content/Rank_1/PointTxt"));
        Assert.Equal("3元", Txt(p, "DayCenter/Viewport/Content/Rank_1/RewardTxt/MoneyTxt"));
        Assert.Equal("4", Txt(p, "DayCenter/Viewport/Content/Rank_4/RankTxt"));
        Assert.Equal("Yellow", p.Find("DayCenter/Viewport/Content/Rank_4").GetComponent<Image>().sprite.name);
        Assert.Equal("4", Txt(p, bg + "MyRankingItem/RankTxt"));
        Assert.Equal("分数:500", Txt(p, bg + "MyRankingItem/PointTxt"));
        Assert.Equal("0.5元", Txt(p, bg + "MyRankingItem/RewardTxt/MoneyTxt"));
        Assert.Equal(HNSingleton<PersonalInfo>.Instance.UserName, Txt(p, bg + "MyRankingItem/NameTxt"));
        Assert.True(On(p, bg + "RankPool") && On(p, bg + "GoldBar"));
        // The history button's dot stays off because no past period has a prize waiting.
        Assert.False(p.Find(bg + "OnceBtn").transform.GetChild(0).gameObject.activeSelf);

        // Week: a share of the pool raised to WeekRankMinMoney (10000): 10000 * 4 / 10 = 40元; the
        // player's own row takes the live pool (5000 * 1 / 10 = 5元); the bar shows 5000 of 10000.
        Assert.True(p.Tap(bg + "Group/WeekToggle"));
        Assert.False(On(p, bg + "DayCenter"));
        Assert.Equal("40元", Txt(p, "WeekCenter/Viewport/Content/Rank_1/RewardTxt/MoneyTxt"));
        Assert.Equal("5元", Txt(p, bg + "MyRankingItem/RewardTxt/MoneyTxt"));
        Assert.Equal(0.5f, p.Find(bg + "GoldBar/GoldBar2").GetComponent<Image>().fillAmount);

        // All: no prizes and no pool; Month, as written, keeps the board shown.
        Assert.True(p.Tap(bg + "Group/AllToggle"));
        // Switching to the all-time board swaps the title texts and hides every prize element.
        Assert.True(On(p, bg + "TotalCenter") && On(p, bg + "TitleText3"));
        Assert.False(On(p, bg + "GoldBar") || On(p, bg + "RankPool") || On(p, bg + "TitleText2"));
        Assert.False(On(p, bg + "MyRankingItem/RewardTxt"));
        Assert.True(p.Tap(bg + "Group/MonthToggle"));
        Assert.True(On(p, bg + "TotalCenter"));

        // Back to Day: the pool bar and texts come back.
        Assert.True(p.Tap(bg + "Group/DayToggle"));
        Assert.True(On(p, bg + "DayCenter") && On(p, bg + "GoldBar") && On(p, bg + "RankPool") && On(p, bg + "TitleText2"));
        Assert.False(On(p, bg + "TitleText3"));

        // All, then Week: the pool bar comes back for the week too (no toggle group here, so a
        // toggle already on is tapped off first).
        Assert.True(p.Tap(bg + "Group/AllToggle") && p.Tap(bg + "Group/AllToggle") && !On(p, bg + "GoldBar"));
        Assert.True(p.Tap(bg + "Group/WeekToggle") && p.Tap(bg + "Group/WeekToggle") && On(p, bg + "GoldBar"));

        // Closed on the week board, the panel opens again on the day board with the day's prizes.
        Assert.True(p.Tap(bg + "CloseBtn"));
        RankingPanel_New.Instance.Open();
        // The reopened panel shows the day prize again, which means it reset to the day board
        // instead of keeping the week.
        Assert.Equal("0.5元", Txt(p, bg + "MyRankingItem/RewardTxt/MoneyTxt"));

        // The history button opens the past periods even with nothing to claim.
        Assert.True(p.Tap(bg + "OnceBtn"));
        p.Wait(0.5f);
        Assert.True(On(p, "LastRankPanel"));
        Assert.True(p.Tap("LastRankPanel/Bg/CloseBtn"));
        Assert.True(p.Tap(bg + "CloseBtn"));
        Assert.False(On(p, "RankingPanel_New"));

        // Opened before the pool has arrived: the player's row is set up, with no prize.
        HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas = null;
        RankingPanel_New.Instance.Open();
        // The player's row is still built, but its reward text stays hidden when no pool data is
        // present.
        Assert.False(On(p, bg + "MyRankingItem/RewardTxt"));
    }

    [Fact]
    public void A_waiting_prize_lights_the_dots_opens_LastRankPanel_and_is_claimed_after_binding()
    {
        // Sunday's score wins both that day and that week; the game opens on Monday.
        Player p = ScoresYesterday(new DateTime(2001, 2, 4, 12, 0, 0), 800, 900);
        Assert.True(p.Find("UIManager/RankBtn").transform.GetChild(0).gameObject.activeSelf);
        Assert.True(p.Find("UIManager/SmallRankBtn").transform.GetChild(0).gameObject.activeSelf);

        Assert.True(p.Tap("RankBtn"));
        p.Wait(2);
        // The new day's board has no score from this player. The waiting prize lights the history
        // button's dot and opens LastRankPanel without a tap, as the last sibling so it sits on
        // top.
        Assert.Equal("无排名", Txt(p, "RankingPanel_New/Bg/MyRankingItem/RankTxt"));
        Assert.True(p.Find("RankingPanel_New/Bg/OnceBtn").transform.GetChild(0).gameObject.activeSelf);
        Assert.True(On(p, "LastRankPanel"));
        Assert.Equal(p.Find("LastRankPanel").transform.GetSiblingIndex(), p.Find("LastRankPanel").transform.parent.childCount - 1);
        Transform day = p.Find("LastRankPanel/Bg/DayCenter/Viewport/Content").transform;
        // Three day periods are listed, the scored day first. Only the first is expanded and has a
        // reward button, and row two of its list is this player's 800 with the 2元 second-place
        // prize.
        Assert.Equal(3, day.childCount);
        Assert.Equal("2001-02-04", day.GetChild(0).Find("Title/CycleTxt").GetComponent<Text>().text);
        Assert.True(day.GetChild(0).Find("List").gameObject.activeSelf);
        Assert.False(day.GetChild(1).Find("List").gameObject.activeSelf);
        Transform mine = day.GetChild(0).Find("List").GetChild(1);
        Assert.Equal("分数:800", mine.Find("PointTxt").GetComponent<Text>().text);
        Assert.Equal("2元", mine.Find("RewardTxt/MoneyTxt").GetComponent<Text>().text);
        Button reward = day.GetChild(0).Find("Title/RewardBtn").GetComponent<Button>();
        Assert.False(day.GetChild(1).Find("Title/RewardBtn").gameObject.activeSelf);

        // Not bound: WeChat first, then the payment, the order inquiry and its message.
        reward.onClick.Invoke();
        p.Wait(0.2f);
        Assert.Equal("玩家提现和云存档需要绑定微信，是否进行绑定", Txt(p, "DialogOKCancel/Bg/ContentTxt"));
        Assert.True(p.Tap("DialogOKCancel/Bg/OKBtn"));
        p.Wait(0.5f);
        Assert.Equal("union-wx-" + device, HNSingleton<PersonalInfo>.Instance.Unionid);
        Assert.Equal("排行榜奖励已发放到微信", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
        Assert.False(reward.gameObject.activeSelf);
        Assert.Equal(2, HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0].Status);
        p.Wait(2);

        // The week's prize, now bound, is paid at once.
        Assert.True(p.Tap("LastRankPanel/Bg/Group/WeekToggle"));
        Transform week = p.Find("LastRankPanel/Bg/WeekCenter/Viewport/Content").transform;
        // The week runs Monday to Sunday around the scored day, and second place there pays 15元.
        // WeChat is now bound, so the claim pays without a dialog.
        Assert.Equal("2001-01-29~2001-02-04", week.GetChild(0).Find("Title/CycleTxt").GetComponent<Text>().text);
        Assert.Equal("15元", week.GetChild(0).Find("List").GetChild(1).Find("RewardTxt/MoneyTxt").GetComponent<Text>().text);
        week.GetChild(0).Find("Title/RewardBtn").GetComponent<Button>().onClick.Invoke();
        p.Wait(0.5f);
        Assert.Equal("排行榜奖励已发放到微信", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
        p.Wait(2);

        // The details list both payments; closing turns the dots off.
        Assert.True(p.Tap("LastRankPanel/Bg/MingXiBtn"));
        p.Wait(0.5f);
        Transform records = p.Find("WithDrawRecordsWin/bg/Scroll View/Viewport/Content").transform;
        // The records list the later payment first: the week's 15元 before the day's 2元.
        Assert.Equal(new[] { "15元", "2元" }, new[] { 0, 1 }.Select(i => records.GetChild(i).Find("content/des").GetComponent<Text>().text));
        Assert.True(p.Tap("LastRankPanel/Bg/CloseBtn"));
        Assert.False(p.Find("UIManager/RankBtn").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(p.Find("UIManager/SmallRankBtn").transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void SmallRankBtn_opens_past_periods_without_a_prize_and_no_records()
    {
        // This player posts no score, so the last day's list holds only the other player's 600,
        // with no prize and no dot.
        Player p = ScoresYesterday(new DateTime(2001, 3, 7, 12, 0, 0), 0, 600);
        Assert.False(p.Find("UIManager/SmallRankBtn").transform.GetChild(0).gameObject.activeSelf);
        Assert.True(p.Tap("SmallRankBtn"));
        p.Wait(0.5f);
        Assert.True(On(p, "LastRankPanel"));
        Transform period = p.Find("LastRankPanel/Bg/DayCenter/Viewport/Content").transform.GetChild(0);
        Assert.Equal("2001-03-07", period.Find("Title/CycleTxt").GetComponent<Text>().text);
        Assert.False(period.Find("Title/RewardBtn").gameObject.activeSelf);
        Assert.Equal(1, period.Find("List").childCount);
        // Tapping the period title collapses its list.
        period.Find("Title").GetComponent<Button>().onClick.Invoke();
        Assert.False(period.Find("List").gameObject.activeSelf);
        Assert.True(p.Tap("LastRankPanel/Bg/MingXiBtn"));
        p.Wait(0.5f);
        // With no payments, the details button shows a dialog instead of the records window.
        Assert.Equal("暂无提现记录！", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
    }

    [Fact]
    public void SmallRankingPanel_shows_the_last_period_and_claims_only_a_listed_player()
    {
        // The player is unranked, so the claim is refused with a message and no bind dialog
        // appears.
        Player p = ScoresYesterday(new DateTime(2001, 3, 14, 12, 0, 0), 0, 600);
        SmallRankingPanel.Instance.Open();
        Assert.Equal("分数:600", Txt(p, "SmallRankingPanel/Bg/Center/Viewport/Content/Rank_1/PointTxt"));
        Assert.Equal("3元", Txt(p, "SmallRankingPanel/Bg/Center/Viewport/Content/Rank_1/RewardTxt/MoneyTxt"));
        Assert.Equal("无排名", Txt(p, "SmallRankingPanel/Bg/MyRankingItem/RankTxt"));
        Assert.True(p.Tap("SmallRankingPanel/Bg/RewardBtn"));
        Assert.Equal("您没有达到奖励名次!", Txt(p, "DialogAutoClose/Bg/ContentTxt"));

        // An empty week, then the month tab: the day list is shown again in fresh rows.
        HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[0].RankList.Clear();
        Assert.True(p.Tap("SmallRankingPanel/Bg/Group/WeekToggle"));
        p.Wait(0.1f);
        Assert.Equal(0, p.Find("SmallRankingPanel/Bg/Center/Viewport/Content").transform.childCount);
        Assert.True(p.Tap("SmallRankingPanel/Bg/Group/MonthToggle"));
        Assert.Equal("分数:600", Txt(p, "SmallRankingPanel/Bg/Center/Viewport/Content/Rank_1/PointTxt"));
    }

    [Fact]
    public void SmallRankingPanel_claims_yesterdays_prize_after_binding()
    {
        // Second to 600, this player is owed 2元. The claim takes the same bind-then-pay path as
        // LastRankPanel's reward button and leaves the period's Status at 2.
        Player p = ScoresYesterday(new DateTime(2001, 3, 21, 12, 0, 0), 500, 600);
        SmallRankingPanel.Instance.Open();
        Assert.Equal("2元", Txt(p, "SmallRankingPanel/Bg/MyRankingItem/RewardTxt/MoneyTxt"));
        Assert.True(p.Tap("SmallRankingPanel/Bg/RewardBtn"));
        Assert.True(p.Tap("DialogOKCancel/Bg/OKBtn"));
        p.Wait(0.5f);
        Assert.Equal("排行榜奖励已发放到微信", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
        Assert.Equal(2, HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0].Status);
        p.Wait(2);
        Assert.True(p.Tap("SmallRankingPanel/Bg/MingXiBtn"));
        p.Wait(0.5f);
        // The first payment record is tagged as a rank reward.
        Assert.Equal("排行榜奖励", Txt(p, "WithDrawRecordsWin/bg/Scroll View/Viewport/Content/0/content/tips"));
    }

    [Fact]
    public void RankingPanel_lists_RequestUserRanking_and_pays_its_reward_once()
    {
        // The all-time board is shared by every test: the highest score there is, on a day of its own.
        Player p = Harness.Start(device, dataDir);
        At(new DateTime(2001, 4, 4, 12, 0, 0));
        // int.MaxValue cannot be beaten, so this player is first on the all-time board that every
        // test shares, whatever the others posted.
        const int top = int.MaxValue;
        // Sends the score and opens the panel from the callback, once the board data is in
        // PersonalInfo.
        ClientNET.Instance.RequestUserRanking(top, d => RankingPanel.Instance.Open());
        p.Wait(0.5f);
        Transform rows = p.Find("RankingPanel/Bg/Center/Viewport/Content").transform;
        // One active row per RankList entry. First place shows this score and a 5000 red reward,
        // and the player's own row shows the same.
        Assert.Equal(HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList.Count, rows.childCount);
        Assert.Equal("分数:" + top, rows.GetChild(0).Find("PointTxt").GetComponent<Text>().text);
        Assert.Equal("5000", rows.GetChild(0).Find("RewardTxt/RedTxt").GetComponent<Text>().text);
        Assert.All(Enumerable.Range(0, rows.childCount), i => Assert.True(rows.GetChild(i).gameObject.activeSelf));
        Assert.Equal(top.ToString(), Txt(p, "RankingPanel/Bg/MyRankingItem/PointTxt"));
        Assert.Equal("5000", Txt(p, "RankingPanel/Bg/MyRankingItem/RewardTxt/RedIcon/RedTxt"));
        Assert.True(p.Tap("RankingPanel/Bg/RewardBtn"));
        p.Wait(0.5f);
        Assert.Equal("排行红包", Txt(p, "ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/txt_Title"));
        Assert.Equal("5000", Txt(p, "ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/RedEnvelopeImg/Text"));
        // Claiming shows the rank red envelope and disables the reward button at once.
        Assert.False(p.Find("RankingPanel/Bg/RewardBtn").GetComponent<Button>().interactable);

        // The next launch reads the saved Rank module back: the reward stays taken.
        p = Harness.Start(device, dataDir);
        Assert.True(HNSingleton<PersonalInfo>.Instance.rankDatas.RankingReward);
        ClientNET.Instance.RequestUserRanking(1, d => RankingPanel.Instance.Open());
        p.Wait(0.5f);
        Assert.False(p.Find("RankingPanel/Bg/RewardBtn").GetComponent<Button>().interactable);
    }

    [Fact]
    public void RankingPanel_refuses_the_reward_to_an_unranked_player()
    {
        Player p = Harness.Start(device, dataDir);
        // A hand-built board where the player's Index is -1, which makes the panel show its
        // no-rank label.
        HNSingleton<PersonalInfo>.Instance.curRankingDatas = new RankingData
        {
            RankList = new List<RankingUserData> { new RankingUserData { Index = 0, Score = "1", UserId = "x", Name = "x" }, new RankingUserData { Index = 1, Score = "0", UserId = "y", Name = "y" } },
            RankUser = new RankingUserData { Index = -1, Score = "0", UserId = HNSingleton<PersonalInfo>.Instance.UserID }
        };
        RankingPanel.Instance.Open();
        Assert.Equal("无排名", Txt(p, "RankingPanel/Bg/MyRankingItem/RankTxt"));
        Assert.True(p.Tap("RankingPanel/Bg/RewardBtn"));
        Assert.Equal("无法领取奖励，未达到奖励名次", Txt(p, "DialogAutoClose/Bg/ContentTxt"));
        // The refusal leaves RankingReward false, and half a second later the server still has no
        // Rank module, so nothing was saved.
        Assert.False(HNSingleton<PersonalInfo>.Instance.rankDatas.RankingReward);
        p.Wait(0.5f);
        Assert.False(ServerSide.Me().Modules.ContainsKey("Rank"));

        // Opened again with fewer rows, then none, then one: only the list's rows are kept and filled.
        List<RankingUserData> list = HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList;
        // Reopening over the same RankList: one entry leaves one row, an empty list still opens,
        // and a new entry fills Rank_1 with its score.
        list.RemoveAt(1);
        RankingPanel.Instance.Open();
        p.Wait(0.1f);
        Assert.Equal(1, p.Find("RankingPanel/Bg/Center/Viewport/Content").transform.childCount);
        list.Clear();
        RankingPanel.Instance.Open();
        p.Wait(0.1f);
        list.Add(new RankingUserData { Index = 0, Score = "2", UserId = "z", Name = "z" });
        RankingPanel.Instance.Open();
        Assert.Equal("分数:2", Txt(p, "RankingPanel/Bg/Center/Viewport/Content/Rank_1/PointTxt"));
    }
}
