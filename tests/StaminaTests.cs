/*
 * Covers stamina on the menu, the ad refill panel, ad failures and the timed red pack. Stamina is
 * driven through PersonalInfo fields: a test sets CurHealth and lastHealthUpdate, waits a step,
 * and the menu recomputes the count and countdown from elapsed time. Ad claims pass through the
 * rewarded video and a server code check, and the outcome shows in the account's AdsChecked or in
 * a dialog. The red pack tests share OpenRedPack, which waits out the 60-second countdown, opens
 * the pack and returns its amount.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using AnyThinkAds.Api;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// Stamina (HealthController, the + button and GetHealthPanel) and the timed red pack (OnlineRedControl, RedPackOkPanel).
public class StaminaTests
{
    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    static string Txt(Player p, string path) => p.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Returns null when no dialog is showing, so a missing notice fails the equality check instead
    /// of throwing.
    /// </summary>
    static string Dialog(Player p) => p.Find("DialogAutoClose/Bg/ContentTxt")?.GetComponent<Text>().text;
    static Account Me => Harness.State.ByToken(ClientNET.Instance.Token);

    /// <summary>A returning player on the menu (the guided first round is the guide's job).</summary>
    static Player Returning(string device = null)
    {
        Player p = Harness.Start(device);
        // Set after the start so a later tap on Start goes into a round rather than the guide.
        Info.IsFirstLogin = false;
        return p;
    }

    [Fact]
    public void RoundSpendsOneStamina_NoneLeftKeepsTheMenu()
    {
        Player p = Returning();
        // A new player starts with 5.
        Assert.Equal("5", Txt(p, "HP/HealthTxt"));
        Assert.True(p.Tap("StartGameBtn"));
        p.Wait(0.5f);
        Assert.Equal(4, Info.CurHealth);
        Assert.NotNull(p.Find("GamePlay"));
        Assert.False(p.Find("UIManager").activeSelf);

        // With none left, reopening the menu and tapping Start shows a notice. Stamina stays at 0
        // and the menu stays up.
        Info.CurHealth = 0;
        UIManager.Instance.Open();
        p.Wait(0.1f);
        Assert.True(p.Tap("StartGameBtn"));
        p.Wait(0.1f);
        Assert.Equal("体力不足，请稍后再来", Dialog(p));
        Assert.Equal(0, Info.CurHealth);
        Assert.True(p.Find("UIManager").activeSelf);
    }

    [Fact]
    public void StaminaComesBackOnePerInterval_UpToTheCeiling_WithCountdown()
    {
        Player p = Returning();
        Info.CurHealth = 2;
        // 130 s at one point per 60 s brings two back (2 + 2 = 4) and leaves 10 s towards the
        // next, so 50 s remain. A tick either way allows 00:49.
        Info.lastHealthUpdate = TimeManager.GetNowTimeInt() - 130; // HealthReplyTime 60: two back, 50 s to the next
        p.Wait(0.1f);
        Assert.Equal("4", Txt(p, "HP/HealthTxt"));
        Assert.Contains(Txt(p, "HP/HealthTimeTxt"), new[] { "00:49", "00:50" });

        // Another 600 s would give ten more, but the count stops at 5 and the countdown goes
        // blank.
        Info.lastHealthUpdate -= 600;
        p.Wait(0.1f);
        Assert.Equal("5", Txt(p, "HP/HealthTxt"));
        Assert.Equal("", Txt(p, "HP/HealthTimeTxt"));
    }

    [Fact]
    public void StaminaSurvivesARestart()
    {
        // A fresh device id gives a new account, so the restart reads only this test's saved
        // state.
        string device = "stamina-" + Guid.NewGuid().ToString("N");
        Player p = Returning(device);
        p.Tap("StartGameBtn");
        // Uploading here lets the restart read the spent stamina from the server.
        UIToolsTip.Instance.UpdateGameData(); // as the round's end does
        p.Wait(1);

        p = Harness.Start(device);
        Assert.False(Info.IsFirstLogin);
        Assert.Equal("4", Txt(p, "HP/HealthTxt"));
        // The countdown began when stamina was spent, so right after the restart it reads about
        // one minute.
        Assert.Contains(Txt(p, "HP/HealthTimeTxt"), new[] { "00:57", "00:58", "00:59", "01:00" });
    }

    [Fact]
    public void AddButtonRefusesWhenFullOrWhenTheDaysRefillsAreUsed()
    {
        Player p = Returning();
        // At full stamina the + button shows a notice and opens no panel.
        p.Tap("HealthBtn");
        p.Wait(0.1f);
        Assert.Equal("体力已满，无法补充", Dialog(p));
        Assert.Null(p.Find("GetHealthPanel"));

        // Waiting lets the first notice close before the second is read.
        p.Wait(2);
        Info.CurHealth = 3;
        Info.lastHealthUpdate = TimeManager.GetNowTimeInt();
        // With the day's refill count at 4, the button refuses even though stamina is below full.
        Info.HealthADCeiling = 4; // HealthADCeiling 3: refills 0..3 open the panel
        p.Tap("HealthBtn");
        p.Wait(0.1f);
        Assert.Equal("今日次数已用完", Dialog(p));
        Assert.Null(p.Find("GetHealthPanel"));
    }

    [Fact]
    public void AdRefillAddsHealthADReply_CappedAtTheCeiling()
    {
        Player p = Returning();
        // 4 + 2 from the ad would make 6, but the count stops at 5.
        Info.CurHealth = 4;
        Info.lastHealthUpdate = TimeManager.GetNowTimeInt();
        p.Tap("HealthBtn");
        p.Wait(0.1f);
        Assert.Equal("观看广告获得2点体力", Txt(p, "GetHealthPanel/Bg/PromptTxt"));
        Assert.True(p.Tap("GetHealthPanel/Bg/DoubleClaim"));
        p.Wait(3);
        Assert.Equal("5", Txt(p, "HP/HealthTxt"));
        // One refill is used today and the server has checked one ad code.
        Assert.Equal(1, Info.HealthADCeiling);
        Assert.Equal(1, Me.AdsChecked);
        Assert.False(p.Find("GetHealthPanel").activeSelf);
    }

    [Fact]
    public void HealthPanelsOtherButtonsAppearLateAndOnlyClose()
    {
        Player p = Returning();
        Info.CurHealth = 3;
        Info.lastHealthUpdate = TimeManager.GetNowTimeInt();
        p.Tap("HealthBtn");
        p.Wait(0.1f);
        // The close button is not tappable at first. It appears with the single claim after a
        // delay.
        Assert.False(p.Tap("GetHealthPanel/Bg/CloseBtn"));
        p.Wait(3);
        Assert.True(p.Find("GetHealthPanel/Bg/SingleClaim").activeSelf);
        Assert.True(p.Tap("GetHealthPanel/Bg/CloseBtn"));
        p.Wait(0.5f);
        Assert.False(p.Find("GetHealthPanel").activeSelf);
        // Closing gives nothing and checks no ad.
        Assert.Equal(3, Info.CurHealth);
        Assert.Equal(0, Me.AdsChecked);
    }

    [Fact]
    public void VideoThatFailsToLoadSaysWait()
    {
        // A static switch, cleared in the finally block so later tests load videos again.
        ATRewardedVideo.FailLoads = true;
        try
        {
            Player p = Returning();
            p.Wait(2); // past any notice of the failed preload
            Info.CurHealth = 3;
            Info.lastHealthUpdate = TimeManager.GetNowTimeInt();
            p.Tap("HealthBtn");
            p.Tap("GetHealthPanel/Bg/DoubleClaim");
            p.Wait(0.5f);
            // With no video loaded, the claim shows a wait notice, changes nothing and leaves the
            // panel open.
            Assert.Equal("视频准备中, 请稍等片刻", Dialog(p));
            Assert.Equal(3, Info.CurHealth);
            Assert.True(p.Find("GetHealthPanel").activeSelf);
        }
        finally
        {
            ATRewardedVideo.FailLoads = false;
        }
    }

    [Fact]
    public void RefusedAdCodeShowsTheServersMessage()
    {
        Player p = Returning();
        Info.CurHealth = 3;
        Info.lastHealthUpdate = TimeManager.GetNowTimeInt();
        p.Tap("HealthBtn");
        p.Tap("GetHealthPanel/Bg/DoubleClaim");
        // Polls up to 100 steps until the ad's reward data holds the code the game will send.
        for (int i = 0; i < 100 && Info.ExpressRewardAdDatas == null; i++) p.Wait(Player.Step);
        // The code is spent elsewhere before the game checks it.
        using (var http = new HttpClient())
        {
            // Posting the same code to the check endpoint with the player's token spends it first,
            // so the game's own check is refused.
            var req = new HttpRequestMessage(HttpMethod.Post, Harness.Url + "/api/advert/check_v2")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["code"] = Info.ExpressRewardAdDatas.code })
            };
            req.Headers.Add("Authorization", "Bearer " + ClientNET.Instance.Token);
            http.Send(req).EnsureSuccessStatusCode();
        }
        p.Wait(1);
        // The server's refusal reaches the player as a notice, and no stamina is added.
        Assert.Equal("广告校验失败", Dialog(p));
        Assert.Equal(3, Info.CurHealth);
    }

    static int OpenRedPack(Player p)
    {
        // The button is not usable while its countdown runs.
        Assert.False(p.Find("CDPackBtn").GetComponent<Button>().interactable);
        p.Wait(61); // CDPackTime 60
        Assert.Equal("领取", Txt(p, "CDPackBtn/Text"));
        // Once the countdown ends, the button reads as claimable and shows its dot.
        Assert.True(p.Find("CDPackBtn/Reddot").activeSelf);
        Assert.True(p.Tap("CDPackBtn"));
        p.Wait(0.1f);
        Assert.Equal("限时红包", Txt(p, "RedPackOkPanel/Bg/RedEnvelopeVessel/txt_Title"));
        return int.Parse(Txt(p, "RedPackOkPanel/Bg/RedEnvelopeVessel/RedEnvelopeImg/Text"));
    }

    [Fact]
    public void RedPackCountsDown_ThenItsAdCreditsTheAmount_AndTheNextCountdownStarts()
    {
        Player p = Harness.Start();
        Assert.Contains(Txt(p, "CDPackBtn/Text"), new[] { "00:58", "00:59" });
        int money = OpenRedPack(p);
        Assert.InRange(money, 10, 99); // CDpackCeiling.value1 .. CDpackCount.value2
        Assert.Equal($"领取{money}红包币", Txt(p, "btn_DoubleReceive/Text"));

        Assert.True(p.Tap("btn_DoubleReceive"));
        // Polls up to 200 steps for the panel to close after the ad claim.
        for (int i = 0; i < 200 && p.Find("RedPackOkPanel").activeSelf; i++) p.Wait(Player.Step);
        Assert.False(p.Find("RedPackOkPanel").activeSelf);
        Transform bags = p.Find("RedBagMoveAnim").transform;
        Assert.Contains(Enumerable.Range(0, bags.childCount), i => bags.GetChild(i).gameObject.activeSelf); // flying to the balance
        Assert.Equal(money, Me.Red);
        Assert.Equal(money.ToString(), Txt(p, "BagRedText"));
        Assert.Equal(10, UIToolsTip.GetString(ref Info.curExp)); // ClamExp
        // The day's claim count becomes 1, and the countdown restarts at 01:00 with the dot off.
        Assert.Equal(1, Info.cDPackDatas.RedPackCount);
        Assert.Equal("01:00", Txt(p, "CDPackBtn/Text"));
        Assert.False(p.Find("CDPackBtn/Reddot").activeSelf);
    }

    [Fact]
    public void RedPacksPlainButtonAppearsAfterButtonDelayAndOnlyCloses()
    {
        Player p = Harness.Start();
        OpenRedPack(p);
        // The plain button starts hidden.
        Assert.False(p.Find("btn_Receive").activeSelf);
        p.Wait(1.1f); // ButtonDelay 1000 ms
        Assert.True(p.Tap("btn_Receive"));
        p.Wait(0.1f);
        // It closes the pack with no credit and no count, so the button still offers the claim.
        Assert.False(p.Find("RedPackOkPanel").activeSelf);
        Assert.Equal(0, Me.Red);
        Assert.Equal(0, Info.cDPackDatas.RedPackCount);
        Assert.Equal("领取", Txt(p, "CDPackBtn/Text"));
    }

    [Fact]
    public void RedPackHidesAtTheDaysCount_AndItsStateIsReadBackAtTheNextStart_ThenANewDayCountsAgain()
    {
        string device = "redpack-" + Guid.NewGuid().ToString("N");
        Player p = Harness.Start(device);
        // With nine claims already made today, the next one reaches the ceiling of 10.
        Info.cDPackDatas.RedPackCount = 9; // CDpackCeiling 10
        int first = OpenRedPack(p);
        p.Tap("btn_DoubleReceive");
        p.Wait(3);
        Assert.Equal(10, Info.cDPackDatas.RedPackCount);
        // At the ceiling the button hides.
        Assert.False(p.Find("CDPackBtn").activeSelf);

        // The count is read back from saved state, so the button stays hidden after a restart.
        p = Harness.Start(device);
        Assert.Equal(10, Info.cDPackDatas.RedPackCount);
        Assert.False(p.Find("CDPackBtn").activeSelf);

        // The player's clock a day later: the last login was yesterday.
        Me.Modules["LoginTime"] = (TimeManager.GetNowTimeDayInt() - 1).ToString();
        // A start on a new day resets the count to 0, stores it in the "CDPack" module and shows
        // the button again.
        p = Harness.Start(device);
        Assert.True(p.Find("CDPackBtn").activeSelf);
        Assert.Contains("\"RedPackCount\":0", Me.Modules["CDPack"]);
        int money = OpenRedPack(p);
        p.Tap("btn_DoubleReceive");
        p.Wait(3);
        // The balance holds both packs.
        Assert.Equal(first + money, Me.Red);
        Assert.Equal(1, Info.cDPackDatas.RedPackCount);
    }
}
