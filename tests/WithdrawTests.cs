/*
 * Covers the withdraw screen. Open starts a player, sets the same red balance on the server
 * account and the client, and opens the screen from the menu. Tiers are read from the list's
 * children, and TierText joins a tier's amount with whichever count label is active. Tests edit
 * server-side fields (UsedTiers, Unionid, VideoCoins, AdsChecked, Red) or the client's tier data,
 * then reload and reopen the screen so that it chooses a tier and writes its condition text again.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// The withdraw screen (RealizationPanel, WithdrawBtn), WeChat binding, orders and WithDrawRecordWin.
public class WithdrawTests
{
    const string List = "WithdrawRedPanel/Bg/Content/Scroll View/Viewport/Content";
    /// <summary>
    /// Path prefix of the first record row, the child named 0.
    /// </summary>
    const string Record = "WithDrawRecordsWin/bg/Scroll View/Viewport/Content/0/";
    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    static Account Me => Harness.State.ByToken(ClientNET.Instance.Token);
    static string Txt(Player p, string path) => p.Find(path).GetComponent<Text>().text;
    static string Dialog(Player p) => p.Find("DialogAutoClose/Bg/ContentTxt")?.GetComponent<Text>().text;
    static Transform Tier(Player p, int i) => p.Find(List).transform.GetChild(i);
    /// <summary>
    /// A tier shows either NoCount or PromptCount; the active one supplies the count text.
    /// </summary>
    static string TierText(Player p, int i) => Tier(p, i).Find("value").GetComponent<Text>().text + " " +
        (Tier(p, i).Find("NoCount").gameObject.activeSelf ? Tier(p, i).Find("NoCount/Text") : Tier(p, i).Find("PromptCount/Text")).GetComponent<Text>().text;

    /// <summary>Taps a button of the screen that takes one tap a second, then lets the replies land.</summary>
    static void TapSlow(Player p, string path)
    {
        Thread.Sleep(1000);
        Assert.True(p.Tap(path));
        p.Wait(0.5f);
    }

    static Player Open(int red)
    {
        Player p = Harness.Start();
        Me.Red = Info.RedBagCount = red;
        Assert.True(p.Tap("WithdrawRedBtn"));
        p.Wait(0.5f);
        return p;
    }

    [Fact]
    public void OpeningShowsBalanceTiersAndTheVideoCoinNeed_ClosedTiersSayWhy()
    {
        Player p = Open(5000);
        Assert.Equal("5000", Txt(p, "RedBagCountTxt"));
        // 5000 coins show as about 0.5 yuan, i.e. 10000 coins a yuan; 600 later shows 0.06.
        Assert.Equal("≈0.5元", Txt(p, "GoldTxt"));
        Assert.Equal("0", Txt(p, "ADNum"));
        Assert.Equal("0", Txt(p, "ImmediatelyBtn/ADText"));
        Assert.Equal(new[] { "0.3元 剩余1次", "0.5元 剩余2次", "1元 剩余1次", "5元 不限次数" }, Enumerable.Range(0, 4).Select(i => TierText(p, i)));
        Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, 4).Select(i => Tier(p, i).Find("Select").gameObject.activeSelf));
        Assert.Equal("消耗视屏币(<color=#36BA40>0</color>/0)", Txt(p, "Bottom/bottom/Condition1"));
        Assert.Equal("满足条件即可提现，每日不限提现次数", Txt(p, "Bottom/bottom/PropText"));

        // The second tier rests on the first, so tapping it asks to withdraw 0.3 yuan first.
        Tier(p, 1).GetComponent<Button>().onClick.Invoke();
        p.Wait(0.1f);
        Assert.Equal("请先提现0.3元", Dialog(p));

        // Of a group's open tiers the first whose prerequisite is met is chosen, here both rest on the 0.3元 tier.
        Me.UsedTiers.Add(1);
        // Reloads the tier list after tier 1 is marked used, then gives the second group's second
        // tier a prerequisite of 1 before the screen reopens.
        ClientNET.Instance.GetWithdrawalAmountList(null);
        p.Wait(0.5f);
        Info.WithdrawRedDatas.config[1].data[1].prerequisites_id = 1;
        RealizationPanel.Instance.Open();
        Assert.Equal("需签到<color=#FF0000>2</color>次，已签到0/2次", Txt(p, "Bottom/bottom/Condition1"));
    }

    [Fact]
    public void WithdrawAsksToBindWeChat_ThenPays_AndTheRecordShowsIt()
    {
        Environment.SetEnvironmentVariable("WECHAT_CODE", "wx-" + Guid.NewGuid().ToString("N"));
        Player p = Open(5000);
        // Without a bound WeChat the withdraw tap first asks to bind; OK binds and then pays.
        Assert.True(p.Tap("ImmediatelyBtn"));
        Assert.Equal("玩家提现和云存档需要绑定微信，是否进行绑定", Txt(p, "DialogOKCancel/Bg/ContentTxt"));
        Assert.True(p.Tap("DialogOKCancel/Bg/OKBtn"));
        p.Wait(0.5f);
        Assert.Equal(Me.Unionid, Info.Unionid);
        // The bound id starts with union- followed by the WECHAT_CODE prefix, so it comes from the
        // code set above.
        Assert.StartsWith("union-wx-", Info.Unionid);
        Assert.Equal("提现成功", Dialog(p));
        // The 0.3 yuan tier costs 3000 coins: 5000 - 3000 = 2000 on both sides.
        Assert.Equal((2000, 2000), (Me.Red, Info.RedBagCount));
        Assert.Equal("2000", Txt(p, "RedBagCountTxt"));
        Assert.Equal("0.3元 剩余0次", TierText(p, 0));
        Assert.False(Tier(p, 0).Find("Select").gameObject.activeSelf);
        // After the first withdrawal the chosen tier needs 2 video coins and two sign-ins.
        Assert.Equal("2", Txt(p, "ImmediatelyBtn/ADText"));
        Assert.Equal("需签到<color=#FF0000>2</color>次，已签到0/2次", Txt(p, "Bottom/bottom/Condition1"));
        p.Wait(2);
        Tier(p, 0).GetComponent<Button>().onClick.Invoke();
        p.Wait(0.1f);
        // The used tier stays listed with 0 left and answers with the already-withdrawn message.
        Assert.Equal("当前金额已提现", Dialog(p));

        TapSlow(p, "recordBtn");
        // The record is dated by the harness clock.
        Assert.StartsWith(Harness.State.Now().ToString("yyyy-MM-dd"), Txt(p, Record + "tab/Text"));
        Assert.Equal(("提现成功", "0.3元"), (Txt(p, Record + "content/tips"), Txt(p, Record + "content/des")));
        Assert.True(p.Tap("WithDrawRecordsWin/bg/tab/close/btn"));
        p.Wait(0.1f);
        // Closing removes the record window, and the next tap builds it again.
        Assert.Null(p.Find("WithDrawRecordsWin"));
        TapSlow(p, "recordBtn");
        Assert.Equal("提现成功", Txt(p, Record + "content/tips"));
    }

    [Fact]
    public void NoRecords_TooSmallBalance_ServerRefusal_AndAReviewedTier()
    {
        Player p = Harness.Start();
        // Bound account with all four tiers used, ten video coins, and 60000 coins on the server
        // but only 600 on the client.
        Me.Unionid = Info.Unionid = "union-" + Guid.NewGuid().ToString("N");
        Me.UsedTiers.UnionWith(new[] { 1, 2, 3, 4 });
        Me.VideoCoins = 10;
        Me.Red = 60000;
        Info.RedBagCount = 600;
        // With no tier open nothing is chosen: the screen opens and a withdrawal says so.
        ClientNET.Instance.GetWithdrawalAmountList(null);
        p.Wait(0.5f);
        // Status 0 on every tier closes them all, so the reopened screen chooses none.
        Info.WithdrawRedDatas.config.ForEach(g => g.data.ForEach(t => t.status = 0));
        RealizationPanel.Instance.Open();
        TapSlow(p, "ImmediatelyBtn");
        Assert.Equal("无可提现", Dialog(p));
        p.Wait(2);
        // Reopening from the menu reloads the tiers; the unlimited 5 yuan tier is chosen, with a
        // condition of 20 watched ads.
        Assert.True(p.Tap("WithdrawRedBtn"));
        p.Wait(0.5f);
        Assert.Equal("≈0.06元", Txt(p, "GoldTxt"));
        Assert.Equal("5元 不限次数", TierText(p, 3));
        Assert.Equal("玩家总观看广告次数需达到<color=#FF0000>20</color>次，当前<color=#FF0000>0</color>次", Txt(p, "Bottom/bottom/Condition1"));

        TapSlow(p, "recordBtn");
        Assert.Equal("暂无提现记录！", Dialog(p));
        p.Wait(2);
        TapSlow(p, "ImmediatelyBtn");
        // The balance check uses the client's 600 coins, too few for the tier.
        Assert.Equal("红包金额不足", Dialog(p));
        p.Wait(2);
        Info.RedBagCount = 60000;
        TapSlow(p, "ImmediatelyBtn");
        // With enough balance the server still refuses while watched ads are short of 20, and the
        // balance is kept.
        Assert.Equal("未满足提现条件", Dialog(p));
        Assert.Equal(60000, Me.Red);
        p.Wait(2);

        // With 20 ads the 5 yuan order goes to manual review: 60000 - 50000 = 10000 remain on both
        // sides, and the record shows it under review with no amount.
        Me.AdsChecked = 20;
        TapSlow(p, "ImmediatelyBtn");
        Assert.Equal("该订单需要人工审核，请稍后在提现记录中查询", Dialog(p));
        Assert.Equal((10000, 10000), (Me.Red, Info.RedBagCount));
        Assert.Equal("10000", Txt(p, "RedBagCountTxt"));
        TapSlow(p, "recordBtn");
        Assert.Equal(("审核中", ""), (Txt(p, Record + "content/tips"), Txt(p, Record + "content/des")));
    }
}
