/*
 * Exercises the sign-in screen: the seven-day sign ladder with make-up of missed days, and four
 * online-time tiers with their countdown and ad claim. Returning rewrites the server-side account
 * before a restart, covering registration time, stored signs and saved content. That lets one
 * guest be replayed as having joined days earlier. Assertions then read the screen by path, and
 * read the account's "Singin" module and red balance.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// The daily sign-in (SignPanel) and the online-time red packs (OnlinePanel, OnlineController)
// on the UI/SinginPanel screen.
public class SignTests
{
    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    /// <summary>
    /// A path that finds nothing counts as inactive rather than throwing.
    /// </summary>
    static bool Active(Player p, string path) => p.Find(path)?.activeInHierarchy == true;
    /// <summary>
    /// Returns the sign times the server holds, parsed from the JSON in the account's "Singin"
    /// module.
    /// </summary>
    static int[] Signs(Account me) => JsonConvert.DeserializeObject<SingInData>(me.Modules["Singin"]).SignInList.ToArray();

    /// <summary>The same guest again, registered days (plus an hour) earlier, with signs on the first days given.</summary>
    static Player Returning(Account me, string device, int days, int signedDays, bool firstLogin = false)
    {
        // Registration moves back whole days plus an hour. With days 2 it lands 2 days and 1 hour
        // ago, so today is the third registered day.
        int reg = TimeManager.GetNowTimeInt() - days * 86400 - 3600;
        me.RegisterTime = reg;
        // Each of the first signedDays days gets one sign 60 seconds after that day's start,
        // counted from registration. Two signs give reg + 60 and reg + 86460.
        me.Modules["Singin"] = JsonConvert.SerializeObject(new SingInData { SignInList = Enumerable.Range(0, signedDays).Select(d => reg + d * 86400 + 60).ToList() });
        // Empty content stands for a first login. Otherwise the server's current content is kept
        // as the saved profile.
        me.Content = firstLogin ? "" : ServerSide.Content();
        return Harness.Start(device);
    }

    [Fact]
    public void SigningTodayWatchesTheAdCreditsDayOneAndRecordsIt()
    {
        var p = Harness.Start();
        var me = ServerSide.Me();
        // A fresh guest has an unsigned day, so the menu button carries its dot.
        Assert.True(p.Dot("SigninBtn"));
        p.Tap("SigninBtn");
        p.Wait(0.2f);
        float popping = p.Find("SinginPanel/Bg").transform.localScale.x;
        // 0.2 s in, the panel's scale is still between its start and full size. A second later it
        // has settled at 1.
        Assert.InRange(popping, 0.01f, 1.19f);
        p.Wait(1);
        Assert.Equal(1f, p.Find("SinginPanel/Bg").transform.localScale.x, 3);
        Assert.Equal(new[] { "500", "600", "800", "1000", "1200", "1500", "3000" }, Enumerable.Range(1, 7).Select(d => p.Text($"Sign/Day{d}/RedTxt")));
        Assert.False(Active(p, "Sign/SingBtn2"));
        Assert.False(Active(p, "Sign/Day1/Yes"));

        Assert.True(p.Tap("Sign/SingBtn"));
        bool flew = false;
        // Polls up to 60 steps of 0.1 s for any child of the fly animation to turn active.
        for (int i = 0; i < 60 && !flew; i++)
        {
            p.Wait(0.1f);
            Transform bags = RedBagMoveAnim.Instance.transform;
            flew = Enumerable.Range(0, bags.childCount).Any(c => bags.GetChild(c).gameObject.activeSelf);
        }
        Assert.True(flew);
        p.Wait(2);
        Assert.Equal(500, me.Red);
        Assert.Equal("500", p.Text("UpBg/Image/BagRedText"));
        // Day one also grants 50 experience, read back through UIToolsTip.GetString.
        Assert.Equal(50, UIToolsTip.GetString(ref Info.curExp));
        Assert.False(p.Dot("SigninBtn"));
        Assert.True(Active(p, "Sign/Day1/Yes"));
        Assert.False(p.Find("Sign/SingBtn").GetComponent<Button>().interactable);
        // Exactly one sign is stored, for today.
        Assert.Single(Signs(me));
    }

    [Fact]
    public void AMissedDayIsMadeUpOnlyThroughTheRedPackAd()
    {
        Harness.Start();
        string device = Environment.GetEnvironmentVariable("DEVICE_ID");
        var me = ServerSide.Me();
        // Registered two days and an hour ago with nothing signed, so days 1 and 2 are missed and
        // today is day 3.
        var p = Returning(me, device, 2, 0, firstLogin: true);
        p.Tap("SigninBtn");
        p.Wait(1);
        // Missed days show a mask with a make-up button. Today has no mask, and its sign button
        // stays usable.
        Assert.True(Active(p, "Sign/Day1/Mask/ReissueBtn"));
        Assert.True(Active(p, "Sign/Day2/Mask/ReissueBtn"));
        Assert.False(Active(p, "Sign/Day3/Mask"));
        Assert.True(p.Find("Sign/SingBtn").GetComponent<Button>().interactable);

        // The plain button closes the red pack and records nothing.
        Assert.True(p.Tap("Sign/Day1/Mask/ReissueBtn"));
        p.Wait(0.5f);
        Assert.Equal("签到红包", p.Text("RedPackOkPanel/Bg/RedEnvelopeVessel/txt_Title"));
        Assert.Equal("500", p.Text("RedPackOkPanel/Bg/RedEnvelopeVessel/RedEnvelopeImg/Text"));
        p.Wait(1);
        Assert.True(p.Tap("RedPackOkPanel/Bg/RedEnvelopeVessel/btn_Receive"));
        p.Wait(0.5f);
        Assert.False(Active(p, "RedPackOkPanel"));
        Assert.Empty(Signs(me));
        Assert.Equal(0, me.Red);

        Thread.Sleep(1100);
        p.Tap("Sign/Day1/Mask/ReissueBtn");
        p.Wait(0.5f);
        // Only the ad-backed double button completes the make-up.
        Assert.True(p.Tap("RedPackOkPanel/Bg/RedEnvelopeVessel/btn_DoubleReceive"));
        p.Wait(3);
        Assert.False(Active(p, "RedPackOkPanel"));
        // The make-up credits day one's 500 and marks only day 1. Day 2 is still left to make up.
        Assert.Equal(500, me.Red);
        Assert.True(Active(p, "Sign/Day1/Yes"));
        Assert.False(Active(p, "Sign/Day1/Mask"));
        Assert.True(Active(p, "Sign/Day2/Mask/ReissueBtn"));
        // The stored time lies in the 30 seconds before the value GetNextDayTime(-2) returns, not
        // at the moment of the claim.
        Assert.InRange(Signs(me).Single(), TimeManager.GetNextDayTime(-2) - 30, TimeManager.GetNextDayTime(-2));
    }

    [Fact]
    public void OnANewDayTheScreenOpensItselfAndDaySevenNeedsSixSigns()
    {
        Harness.Start();
        string device = Environment.GetEnvironmentVariable("DEVICE_ID");
        var me = ServerSide.Me();

        // The first login shows the guide, not the sign-in screen.
        var p = Returning(me, device, 6, 5, firstLogin: true);
        Assert.True(p.Dot("SigninBtn"));
        Assert.False(Active(p, "SinginPanel"));

        // Six days registered and five signed make today day seven, which needs the first six
        // signed. Its button shows but stays disabled with that requirement, and day 6 offers a
        // make-up.
        p = Returning(me, device, 6, 5);
        Assert.True(Active(p, "SinginPanel"));
        Assert.False(Active(p, "Sign/SingBtn"));
        Assert.False(p.Find("Sign/SingBtn2").GetComponent<Button>().interactable);
        Assert.Equal("请完成前6天签到", p.Text("Sign/SingBtn2/Child0"));
        Assert.True(Active(p, "Sign/Day6/Mask/ReissueBtn"));

        // With six signs, day seven opens. Signing it credits 3000 and stores the seventh sign.
        p = Returning(me, device, 6, 6);
        Assert.Equal("签到", p.Text("Sign/SingBtn2/Child0"));
        Assert.True(p.Tap("Sign/SingBtn2"));
        p.Wait(3);
        Assert.Equal(3000, me.Red);
        Assert.Equal(7, Signs(me).Length);
        Assert.True(Active(p, "Sign/Day7/Yes"));
        Assert.False(Active(p, "Sign/SingBtn2"));
    }

    [Fact]
    public void AnOnlineTierCountsDownThenTheAdClaimPaysRedPlusDouble()
    {
        var p = Harness.Start();
        var me = ServerSide.Me();
        p.Tap("SigninBtn");
        p.Wait(1);
        // Four tiers paying 100, 200, 300 and 500 after 1, 3, 5 and 10 minutes online.
        Assert.Equal(new[] { "100", "200", "300", "500" }, Enumerable.Range(1, 4).Select(i => p.Text($"TimeBg/Mark{i}/GoldTxt")));
        Assert.Equal(new[] { "1分钟", "3分钟", "5分钟", "10分钟" }, Enumerable.Range(1, 4).Select(i => p.Text($"TimeBg/Mark{i}/TimeTxt")));
        // The first countdown starts under a minute, and the claim button refuses taps until it
        // ends.
        Assert.StartsWith("00:5", p.Text("OnlineRed/ReceiveBtn/Child0"));
        Assert.False(p.Tap("OnlineRed/ReceiveBtn"));

        // After 60 seconds the first tier is claimable, both on the button and in its mark.
        p.Wait(60);
        Assert.Equal("领取", p.Text("OnlineRed/ReceiveBtn/Child0"));
        Assert.Equal("可领取", p.Text("TimeBg/Mark1/TimeTxt"));
        Assert.True(p.Tap("OnlineRed/ReceiveBtn"));
        p.Wait(0.5f);
        Assert.Equal("在线红包", p.Text("ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/txt_Title"));
        Assert.Equal("100", p.Text("ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/RedEnvelopeImg/Text"));
        Assert.Equal("领取200红包币", p.Text("ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/btn_DoubleReceive/Text"));
        // At first the online pack offers only the ad claim, with no plain receive and no close.
        Assert.False(Active(p, "ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/btn_Receive"));
        Assert.False(Active(p, "ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/CloseBtn"));
        Assert.Equal("已领取", p.Text("TimeBg/Mark1/TimeTxt"));

        Assert.True(p.Tap("ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/btn_DoubleReceive"));
        p.Wait(3);
        // The ad claim pays the tier's 100 plus the doubled 200, so 300 in all.
        Assert.Equal(300, me.Red);
        Assert.Equal("300", p.Text("UpBg/Image/BagRedText"));
        Assert.False(Active(p, "ReceiveRedEnvelopePanel"));
        // The next countdown then reads two-something minutes, and the progress bar starts near
        // empty.
        Assert.StartsWith("02:5", p.Text("OnlineRed/ReceiveBtn/Child0"));
        Assert.InRange(p.Find("TimeBg/TimeBar").GetComponent<Image>().fillAmount, 0.001f, 0.05f);
    }

    [Fact]
    public void ClosingPaysTheSingleAmountAndTheTiersKeepTheDayThenRestart()
    {
        var p = Harness.Start();
        string device = Environment.GetEnvironmentVariable("DEVICE_ID");
        var me = ServerSide.Me();
        p.Tap("SigninBtn");
        p.Wait(61);
        p.Tap("OnlineRed/ReceiveBtn");
        p.Wait(1.2f);
        // After 1.2 s the plain receive button has appeared.
        Assert.True(Active(p, "ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/btn_Receive"));
        Assert.True(p.Tap("ReceiveRedEnvelopePanel/Bg/RedEnvelopeVessel/CloseBtn"));
        p.Wait(2);
        // Closing pays only the single 100.
        Assert.Equal(100, me.Red);
        Assert.False(Active(p, "ReceiveRedEnvelopePanel"));

        // The same day the claimed tier stays claimed and the next one goes on counting.
        p = Harness.Start(device);
        p.Tap("SigninBtn");
        p.Wait(1);
        Assert.Equal("已领取", p.Text("TimeBg/Mark1/TimeTxt"));
        Assert.StartsWith("02:5", p.Text("OnlineRed/ReceiveBtn/Child0"));

        // Storing yesterday's day number as the last login makes the next start a new day.
        me.Modules["LoginTime"] = (TimeManager.GetNowTimeDayInt() - 1).ToString();
        p = Harness.Start(device);
        p.Tap("SigninBtn");
        p.Wait(1);
        Assert.Equal("1分钟", p.Text("TimeBg/Mark1/TimeTxt"));
        Assert.StartsWith("00:5", p.Text("OnlineRed/ReceiveBtn/Child0"));
        // On the new day every tier is unclaimed again and the first countdown restarts.
        Assert.True(Info.OnlineReceiveList.All(t => t.isReceive == 0));
    }
}
