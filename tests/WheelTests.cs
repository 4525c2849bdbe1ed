/*
 * Exercises the prize wheel through the UI. Spin taps the spin button, waits through the animation
 * and maps the wheel's final z angle to a prize id; the tests then tap whichever claim panel that
 * prize opens. Counters on PersonalInfo are read and set through UIToolsTip.GetString and
 * SetString, and server-side values through Me, the account matching the client's current token.
 * Restarts with the same device and data directory check what closing the panel saved and how a
 * new login day refills spins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// The prize wheel (PrizeWheelPanel), its prizes, shards and props, the rules and the delivery address.
public class WheelTests
{
    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    /// <summary>
    /// Resolved on each use from ClientNET's current token, so it follows whichever account the
    /// latest start logged in.
    /// </summary>
    static Account Me => Harness.State.ByToken(ClientNET.Instance.Token);
    static int Spins => UIToolsTip.GetString(ref Info.PrizeWheelCount);
    static string Txt(Player p, string path) => p.Find(path).GetComponent<Text>().text;
    static string Dialog(Player p) => p.Find("DialogAutoClose/Bg/ContentTxt")?.GetComponent<Text>().text;
    /// <summary>
    /// Null-safe: an object that cannot be found counts as not shown.
    /// </summary>
    static bool Shown(Player p, string path) => p.Find(path)?.activeInHierarchy == true;
    static bool MenuDot(Player p) => p.Find("LucktWheelBtn").transform.GetChild(0).gameObject.activeSelf;
    static float Angle(Player p) => p.Find("RotatePartent").transform.eulerAngles.z;
    static string[] Bars(Player p) => Enumerable.Range(1, 4).Select(i => Txt(p, $"Reward{i}/JinduBack/Jindu/Text")).ToArray();

    /// <summary>Taps the spin button and lets the wheel stop; returns the prize id it stopped on (eight 45° slices, prize 1 at 0°).</summary>
    static int Spin(Player p)
    {
        Assert.True(p.Tap("LotteryBtn"));
        p.Wait(1.5f);
        // While the wheel turns the close button is disabled; it is enabled again once the wheel
        // stops.
        Assert.False(p.Find("PrizeWheelPanel/Bg/CloseBtn").GetComponent<Button>().interactable);
        float mid = Angle(p);
        p.Wait(3);
        Assert.True(p.Find("PrizeWheelPanel/Bg/CloseBtn").GetComponent<Button>().interactable);
        float end = Angle(p);
        // Two different angles prove the wheel really turned between the reads.
        Assert.NotEqual(mid, end);
        // A stopped wheel rests on a slice boundary: 135° gives slice 3.0 and prize 3 % 8 + 1 = 4;
        // 0° and 360° both give prize 1.
        float slice = end / 45f;
        Assert.Equal(Math.Round(slice), slice, 2);
        return (int)Math.Round(slice) % 8 + 1;
    }

    [Fact]
    public void WheelFromTheMenu_SpinsAfterTheAd_AndGivesEachKindOfPrize()
    {
        Player p = Harness.Start();
        // A fresh account has spins left, so the menu button shows its dot.
        Assert.True(MenuDot(p));
        Assert.True(p.Tap("LucktWheelBtn"));
        p.Wait(0.5f);
        Transform items = p.Find("RotatePartent").transform;
        Assert.Equal(new[] { "刷新道具x2", "手机碎片", "耳机碎片", "100红包币", "旋转道具x2", "平板碎片", "电脑碎片", "500红包币" },
            Enumerable.Range(0, 8).Select(i => items.GetChild(i).Find("CountText").GetComponent<Text>().text));
        Assert.Equal("type_8", items.GetChild(7).Find("RewardIcon").GetComponent<Image>().sprite.name);
        Assert.Equal("剩余次数:10", Txt(p, "LotteryBtn/PromptText"));
        // Four shard bars, matching shard ids 2, 3, 6 and 7 in that order, with targets 10, 20, 30
        // and 50.
        Assert.Equal(new[] { "0/10", "0/20", "0/30", "0/50" }, Bars(p));

        int id = Spin(p);
        Assert.Equal("剩余次数:9", Txt(p, "LotteryBtn/PromptText"));
        // The first spin leaves curExp at 10.
        Assert.Equal(10, UIToolsTip.GetString(ref Info.curExp)); // RollExp

        // Enough spins to meet every kind of prize; each kind is claimed and checked.
        UIToolsTip.SetString(60, out Info.PrizeWheelCount);
        var kinds = new HashSet<string>();
        // Totals start from the current values so each claim is checked as an increment; spins
        // already counts the first spin made above.
        int spins = 1, red = Me.Red, refresh = Info.RefreshPropCount, rotate = Info.RotatePropCount;
        int[] shards = { 0, 0, 0, 0 };
        while (true)
        {
            // Ids 1 and 5 are props: 1 adds two refresh props, 5 adds two rotate props.
            if (id == 1 || id == 5)
            {
                kinds.Add("prop");
                Assert.Equal("x2", Txt(p, "GetRotateProp/Bg/Num"));
                Assert.Equal(id == 1 ? "使用后立刻刷新三个方块" : "使用后可旋转指定方块", Txt(p, "GetRotateProp/Bg/PromptTxt"));
                p.Wait(0.5f);
                Assert.True(p.Tap("SingleClaim"));
                if (id == 1) refresh += 2; else rotate += 2;
                Assert.Equal((refresh, rotate), (Info.RefreshPropCount, Info.RotatePropCount));
                Assert.False(Shown(p, "GetRotateProp"));
            }
            else if (id == 4 || id == 8)
            {
                kinds.Add("red");
                int fnum = id == 4 ? 100 : 500;
                Assert.Equal("抽奖红包", Txt(p, "RedEnvelopeVessel/txt_Title"));
                Assert.Equal(fnum.ToString(), Txt(p, "RedEnvelopeImg/Text"));
                // Thread.Sleep lets real time pass before the tap, in addition to the simulated
                // wait.
                Thread.Sleep(1000); // the panel takes one tap a second
                p.Wait(1);
                Assert.True(p.Tap("RedEnvelopeVessel/btn_Receive"));
                p.Wait(0.5f);
                red += fnum;
                // Red coins are credited on the server account and echoed in the top bar text.
                Assert.Equal(red, Me.Red);
                Assert.Equal(red.ToString(), Txt(p, "UIManager/UpBg/Image/BagRedText"));
                Assert.False(Shown(p, "ReceiveRedEnvelopePanel"));
            }
            else
            {
                kinds.Add("shard");
                // Maps shard ids 2, 3, 6, 7 to bars 0 to 3; for example, id 6 is bar 2, whose
                // target is 30.
                int bar = Array.IndexOf(new[] { 2, 3, 6, 7 }, id);
                // Substring(1) drops the first character of the Num text before parsing the count,
                // which must be 2 to 5.
                int n = int.Parse(Txt(p, "GetPropPanel/Bg/Bg1/Num").Substring(1));
                Assert.InRange(n, 2, 5);
                shards[bar] += n;
                Assert.StartsWith(shards[bar] + "/", Txt(p, "GetPropPanel/Bg/Bg1/CountBg/Text"));
                Assert.True(p.Tap("GetPropPanel/Bg/Bg1/ReceiveBtn"));
                Assert.Equal(shards[bar] + "/" + new[] { 10, 20, 30, 50 }[bar], Bars(p)[bar]);
                Assert.False(Shown(p, "GetPropPanel"));
            }
            // Stops once a prop, a red envelope and a shard have each been claimed.
            if (kinds.Count == 3)
            {
                break;
            }
            Assert.True(spins < 60);
            id = Spin(p);
            spins++;
        }
        // Every spin is counted, the first one included; the first came before the reset to 60, so
        // 61 - spins remain, e.g. 5 spins leave 56.
        Assert.Equal(spins, UIToolsTip.GetString(ref Info.LuckPrizeWheelCount));
        Assert.Equal(60 - spins + 1, Spins);
    }

    [Fact]
    public void NoSpinsLeft_NothingTurns_TheMenuDotGoesOut_ClosingSaves_AndANewDayGivesTen()
    {
        string device = "wheel-" + Guid.NewGuid().ToString("N"), data = Path.Combine(Path.GetTempPath(), "unitydata-" + Guid.NewGuid().ToString("N"));
        Player p = Harness.Start(device, data);
        // One spin left, so the first Spin uses it up.
        UIToolsTip.SetString(1, out Info.PrizeWheelCount);
        Assert.True(p.Tap("LucktWheelBtn"));
        p.Wait(0.5f);
        Spin(p);
        Assert.Equal(0, Spins);
        float angle = Angle(p);
        // With 0 spins the button still takes the tap, but the wheel must not move even after 4.5
        // s.
        Assert.True(p.Tap("LotteryBtn"));
        p.Wait(4.5f);
        Assert.Equal(angle, Angle(p));
        Assert.Equal("剩余次数:0", Txt(p, "LotteryBtn/PromptText"));
        // Only the one real spin is counted.
        Assert.Equal(1, UIToolsTip.GetString(ref Info.LuckPrizeWheelCount));
        // Set before closing so that the save on close carries it into the restart below.
        Info.PrizeWheelSaveDatas[0].CurCount = 3;

        Assert.True(MenuDot(p));
        // Closing the panel turns the menu dot off, as no spins are left, and the server content
        // then holds 0 spins and 1 spin made.
        Assert.True(p.Tap("PrizeWheelPanel/Bg/CloseBtn"));
        p.Wait(0.5f);
        Assert.False(Shown(p, "PrizeWheelPanel"));
        Assert.False(MenuDot(p));
        ClientGameData saved = DataManipulation.LoadString(Me.Content);
        Assert.Equal((0, 1), (saved.PrizeWheelCount, saved.LuckPrizeWheelCount));

        // Same device and data without a fresh login on the same day: spins stay at 0.
        p = Harness.Start(device, data, login: false);
        p.Wait(3);
        Assert.Equal(0, Spins);
        Assert.Equal(3, Info.PrizeWheelSaveDatas[0].CurCount); // the first-login day keeps the shards
        Assert.False(MenuDot(p));
        // Backdating LoginTime by one day makes the next start a new day, which refills spins to
        // 10 and lights the dot again.
        Me.Modules["LoginTime"] = (TimeManager.GetNowTimeDayInt() - 1).ToString();
        p = Harness.Start(device, data, login: false);
        p.Wait(3);
        Assert.Equal(10, Spins);
        Assert.True(MenuDot(p));
    }

    [Fact]
    public void TheWheelTaskOfDayTwoLeadsToTheWheel()
    {
        string device = "wheel-" + Guid.NewGuid().ToString("N"), data = Path.Combine(Path.GetTempPath(), "unitydata-" + Guid.NewGuid().ToString("N"));
        Harness.Start(device, data);
        JObject task = JObject.Parse(Me.Modules["Task"]);
        // Backdating TaskTime makes the next start the second task day, where row 1 is the wheel
        // task.
        task["TaskTime"] = TimeManager.GetNowTimeDayInt() - 1;
        Me.Modules["Task"] = task.ToString();
        Player p = Harness.Start(device, data, login: false);
        p.Wait(3);
        Assert.True(p.Tap("TaskBtn"));
        p.Wait(0.5f);
        Transform item = p.Find("TaskPanel/Bg/Bottom/Viewport/Content").transform.GetChild(1);
        Assert.Equal("幸运转盘抽奖2次", item.Find("TaskTargetTxt").GetComponent<Text>().text);
        Assert.Equal("前往", item.Find("ReceiveBtn").GetChild(0).GetComponent<Text>().text);
        item.Find("ReceiveBtn").GetComponent<Button>().onClick.Invoke();
        p.Wait(0.5f);
        Assert.False(Shown(p, "TaskPanel"));
        Assert.True(Shown(p, "PrizeWheelPanel"));
    }

    [Fact]
    public void RulesOpenAndClose_AnAddressNeedsAnElevenDigitPhone_AndIsSavedOnClose()
    {
        string device = "addr-" + Guid.NewGuid().ToString("N");
        Player p = Harness.Start(device);
        Assert.True(p.Tap("LucktWheelBtn"));
        p.Wait(0.5f);
        Assert.True(p.Tap("RuleBtn"));
        Assert.True(Shown(p, "PrizeInfo"));
        Assert.True(p.Tap("PrizeInfo/Bg/CloseBtn"));
        Assert.False(Shown(p, "PrizeInfo"));

        Assert.True(p.Tap("AddressTxt/Btn"));
        Assert.True(p.Type("ShouHuo/InputField", "张三"));
        Assert.True(p.Type("DiZhi/InputField", "北京市海淀区"));
        // A ten-digit phone is rejected, and PhoneNum stays empty.
        Assert.True(p.Type("ShouJi/InputField", "1380013800"));
        Assert.True(p.Tap("PlayerAddress/Bg/ConfirmBtn"));
        p.Wait(0.1f);
        Assert.Equal("手机号输入不正确", Dialog(p));
        Assert.True(string.IsNullOrEmpty(Info.PhoneNum));
        // Waits out the auto-closing dialog before the next confirm.
        p.Wait(2);

        // Only the phone field is retyped; the other two fields keep their earlier text.
        Assert.True(p.Type("ShouJi/InputField", "13800138000"));
        Assert.True(p.Tap("PlayerAddress/Bg/ConfirmBtn"));
        p.Wait(0.1f);
        Assert.Equal("保存成功", Dialog(p));
        Assert.Equal(("13800138000", "张三", "北京市海淀区"), (Info.PhoneNum, Info.RealName, Info.Address));
        Assert.True(p.Tap("PlayerAddress/Bg/CloseBtn"));
        // After the wheel panel closes, the server content holds all three fields, as the next
        // lines check.
        Assert.True(p.Tap("PrizeWheelPanel/Bg/CloseBtn"));
        p.Wait(0.5f);
        ClientGameData saved = DataManipulation.LoadString(Me.Content);
        Assert.Equal(("13800138000", "张三", "北京市海淀区"), (saved.PhoneNum, saved.RealName, saved.Address));

        // Reopened after a restart, the stored phone and address stay when only the name is edited.
        p = Harness.Start(device);
        Assert.True(p.Tap("LucktWheelBtn"));
        p.Wait(0.5f);
        Assert.True(p.Tap("AddressTxt/Btn"));
        Assert.True(p.Type("ShouHuo/InputField", "李四"));
        Assert.True(p.Tap("PlayerAddress/Bg/ConfirmBtn"));
        p.Wait(0.1f);
        Assert.Equal("保存成功", Dialog(p));
        Assert.Equal(("13800138000", "李四", "北京市海淀区"), (Info.PhoneNum, Info.RealName, Info.Address));
    }

    [Fact]
    public void DoublingAPropGoesThroughTheAd()
    {
        Player p = Harness.Start();
        // Opens the prop panel directly with the arguments a slice-1 prize uses; doubling through
        // the ad leaves 4 refresh props and no rotate props.
        GetRotatePropPanel.Instance.Open(1, 2);
        Assert.True(p.Tap("GetRotateProp/Bg/DoubleClaim"));
        p.Wait(1);
        Assert.Equal((4, 0), (Info.RefreshPropCount, Info.RotatePropCount));
        Assert.False(Shown(p, "GetRotateProp"));
    }
}
