using System;
using System.IO;
using System.Linq;
using AnyThinkAds.Api;
using UnityEngine;
using UnityPlayer;
using Xunit;

// Ads through the AnyThink stand-in, ad revenue reports and the analytics events, read from the log.
public class AdTests : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    public AdTests()
    {
        // The redirect comes before any Harness.Start, so the ad loads made during startup are in
        // the log for the first test.
        Console.SetOut(log);
    }
    public void Dispose() { Console.SetOut(console); }

    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    /// <summary>
    /// Looks up the account on the server side by the client's current token, so the assertions
    /// read what the server stored, not what the client believes.
    /// </summary>
    static Account Me => Harness.State.ByToken(ClientNET.Instance.Token);
    /// <summary>
    /// Changes value1 of the named entry in place. The tests use 0 to make a percentage roll never
    /// pass and 101 to make it always pass.
    /// </summary>
    static void Set(string constant, int value) => Info.gameConfig.SystemConstantList.Find(d => d.constant == constant).value1 = value;

    /// <summary>A returning player short of stamina, so the + button opens GetHealthPanel.</summary>
    static Player Menu()
    {
        Player p = Harness.Start();
        Info.IsFirstLogin = false;
        Info.CurHealth = 3;
        // Sets the last stamina update to now. The reward test's loop then waits for stamina to
        // leave 3.
        Info.lastHealthUpdate = TimeManager.GetNowTimeInt();
        return p;
    }

    [Fact]
    public void MenuLoadsTheAdsWithTheChannelsPlacementIds_AndShowsTheBanner()
    {
        Player p = Harness.Start();
        // Both loads use the placement ids of the configured channel, "reward-official" and
        // "feed-official".
        Assert.Contains("[AnyThink] ATRewardedVideo.loadVideoAd reward-official", log.ToString());
        Assert.Contains("[AnyThink] ATNativeAd.loadNativeAd feed-official", log.ToString());
        Assert.True(ATRewardedVideo.Instance.hasAdReady("reward-official"));
        Assert.Contains("NativeAd: Ad feed-official", p.Screen());
    }

    [Fact]
    public void RewardVideoPlays_ThenReportsAndChecksWithTheServerUnderTheMask_ThenCloses_AndTheNextLoads()
    {
        Player p = Menu();
        p.Tap("HealthBtn");
        p.Tap("GetHealthPanel/Bg/DoubleClaim");
        GameObject mask = p.Find("UIToolsTip/Mask");
        bool maskSeen = false;
        // Polls one frame at a time, at most 200 frames (about 6.7 s of game time), until stamina
        // changes. It records whether the mask was active in any of those frames, because the mask
        // is only up while the reward is reported and checked.
        for (int i = 0; i < 200 && Info.CurHealth == 3; i++)
        {
            p.Wait(Player.Step);
            maskSeen |= mask.activeSelf;
        }
        Assert.True(maskSeen);
        Assert.False(mask.activeSelf);
        Assert.Equal(5, Info.CurHealth); // the panel's close callback ran
        Assert.Equal(1, Info.ShowRewardCount);
        Assert.Equal(1, Info.ADCount);
        // The reported price of 0.01 matches the af_revenue of 0.01 in the analytics line below.
        Assert.Contains(Me.AdReports, r => r["ad_type"] == "RewardVideo" && r["note"] == "Getphysical" && r["ad_price"] == "0.01");
        string text = log.ToString();
        foreach (string line in new[] { "[TalkingData] OnEvent ad_reward_request", "[TalkingData] OnEvent reward_Getphysical_S",
            "[TalkingData] OnEvent ad_reward_success af_revenue=0.01, af_currency=CNY", "[Tracking] setEvent event_3",
            "[Tracking] setEvent event_4", "[Tracking] setEvent event_5", "[TalkingData] OnEvent ad_reward_success1" })
        {
            Assert.Contains(line, text);
        }
        // A short wait after the close lets the next reward video load, so one is ready again.
        p.Wait(0.1f);
        Assert.True(RewardAd.IsRead());
    }

    [Fact]
    public void AfterFailedLoads_VideoNotReadyIsLoaded_ThenPlayed_AndTheNextNativeLoads()
    {
        ATRewardedVideo.FailLoads = ATNativeAd.FailLoads = true;
        Player p;
        // The finally clears the static failure flags even if Menu throws; otherwise later tests
        // would start with failing loads.
        try { p = Menu(); } finally { ATRewardedVideo.FailLoads = ATNativeAd.FailLoads = false; }
        Assert.False(RewardAd.IsRead());
        Assert.False(NativeAd.IsRead());
        ADManager.Instance.ShowBanner(); // not ready: starts a load
        p.Wait(0.5f);
        Assert.True(NativeAd.IsRead());
        p.Wait(2);
        // Only output from here on is checked, so the startup loads don't count.
        int mark = log.ToString().Length;
        p.Tap("HealthBtn");
        p.Tap("GetHealthPanel/Bg/DoubleClaim");
        p.Wait(2);
        string after = log.ToString().Substring(mark);
        // Requires the load line to be present (index 0 or more) and to come before the show line.
        // A missing load gives -1 and fails.
        Assert.InRange(after.IndexOf("loadVideoAd reward-official"), 0, after.IndexOf("ATRewardedVideo.showAd reward-official"));
        Assert.Equal(5, Info.CurHealth);
    }

    [Fact]
    public void NativeRollsByPercentageAndCoolDown_RendersReportsAndLoadsTheNext_CleanRemovesItAndCallsItsClose()
    {
        Player p = Menu();
        // With both rolls at 0, opening the panel shows neither a native ad nor an interstitial.
        Set("NativeAdPercentage", 0);
        Set("PlaqueAdsPercentage", 0);
        p.Tap("HealthBtn");
        Assert.Equal(0, Info.ShowNativeCount);

        // The 0.5 s wait lets the next native ad finish loading before the forced roll.
        Set("NativeAdPercentage", 101);
        p.Wait(0.5f);
        Info.ShowNativeTime -= 31; // the banner is a native impression too
        p.Tap("HealthBtn");
        p.Wait(0.1f);
        Assert.Equal(1, Info.ShowNativeCount);
        Assert.Contains("NativeAd: Ad feed-official", p.Screen());
        Assert.Contains(Me.AdReports, r => r["ad_type"] == "Native" && r["note"] == "Getphysical");
        Assert.Contains("[TalkingData] OnEvent native_Getphysical_R", log.ToString());
        Assert.Contains("[TalkingData] OnEvent ad_native_success af_revenue=0.01, af_currency=CNY", log.ToString());
        Assert.Contains("[TalkingData] OnEvent native_Getphysical_S", log.ToString());
        Assert.True(ATNativeAd.Instance.hasAdReady("feed-official"));

        p.Tap("HealthBtn"); // within NativeAdCD
        Assert.Equal(1, Info.ShowNativeCount);
        // Moving the last show 31 s back puts it outside the cooldown, so the next tap shows
        // again.
        Info.ShowNativeTime -= 31;
        p.Tap("HealthBtn");
        Assert.Equal(2, Info.ShowNativeCount);

        p.Wait(0.5f);
        bool closed = false;
        // CleanNativeView must both remove the NativeAd object and call the close callback passed
        // to ShowNative.
        ADManager.Instance.ShowNative(() => closed = true, null);
        p.Wait(0.1f);
        Assert.NotNull(p.Find("NativeAd"));
        ADManager.Instance.CleanNativeView();
        p.Wait(0.1f);
        Assert.True(closed);
        Assert.Null(p.Find("NativeAd"));
    }

    [Fact]
    public void InterstitialNeedsTheOpenLevelAndItsSpacing()
    {
        Player p = Menu();
        Set("NativeAdPercentage", 0);
        Set("PlaqueAdsPercentage", 101);
        Info.Level = 2; // PlaqueAdsOpenLevel 2: above it only
        p.Tap("HealthBtn");
        Assert.Equal(0, Info.ShowIntersitialCount);

        Info.Level = 3;
        p.Wait(0.5f);
        p.Tap("HealthBtn");
        Assert.Equal(1, Info.ShowIntersitialCount);
        Assert.Contains("[TalkingData] OnEvent int_Getphysical_R", log.ToString());
        Assert.Contains("NativeAd: Ad feed-official", p.Screen());
        p.Tap("HealthBtn"); // within PlaqueAdsSpace
        Assert.Equal(1, Info.ShowIntersitialCount);
        // 61 s back leaves the spacing window, so the direct call shows a second interstitial.
        Info.ShowIntersitialTime -= 61;
        UIToolsTip.Instance.ShowIntersitial(PanelType.Getphysical);
        Assert.Equal(2, Info.ShowIntersitialCount);
    }

    [Fact]
    public void FullScreenAdRollsByPercentageAndCoolDown_UpToItsDailyCeiling()
    {
        Player p = Menu();
        Set("FullScreenADPercentage", 0);
        Assert.False(UIToolsTip.Instance.IsShowFullAD());
        Set("FullScreenADPercentage", 101);
        Assert.True(UIToolsTip.Instance.IsShowFullAD());
        ADManager.Instance.CleanNativeView();
        ADManager.Instance.ShowFeelAd(null, null);
        Assert.Equal(1, Info.ShowFullAdCount);
        Assert.Contains("NativeAd: Ad feed-official", p.Screen());
        Assert.False(UIToolsTip.Instance.IsShowFullAD()); // FullScreenADCD

        Info.ShowFullAdCount = 10; // FullScreenADCeiling
        // At the ceiling the call shows nothing and the count stays at 10.
        ADManager.Instance.ShowFeelAd(null, null);
        Assert.Equal(10, Info.ShowFullAdCount);
    }
}
