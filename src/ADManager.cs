using System;

/// <summary>
/// Entry point for every ad the game shows. Rewarded videos go through RewardAd; native,
/// interstitial, full-screen and banner ads are the native ad of NativeAd. Interstitial and
/// full-screen shows are timed and counted for the checks in UIToolsTip and capped per day.
/// </summary>
public class ADManager : HNSingleton<ADManager>
{
    public void ShowRewardVideo(Action closeEvent, Action erroEvent)
    {
        RewardAd.ShowRewardVideo(closeEvent, erroEvent);
    }

    public void ShowNative(Action closeEvent, Action erroEvent)
    {
        if (HNSingleton<PersonalInfo>.Instance.ShowNativeCount >= Ceiling("NativeAdCeiling"))
            return;
        HNSingleton<PersonalInfo>.Instance.ShowNativeCount++;
        NativeAd.ShowNativeVedio(closeEvent, erroEvent);
    }

    public void ShowIntersitial(Action closeEvent, Action erroEvent)
    {
        if (HNSingleton<PersonalInfo>.Instance.ShowIntersitialCount >= Ceiling("DailyPlaqueAdsCeiling"))
            return;
        HNSingleton<PersonalInfo>.Instance.ShowIntersitialCount++;
        HNSingleton<PersonalInfo>.Instance.ShowIntersitialTime = TimeManager.GetNowTimeInt();
        NativeAd.ShowNativeVedio(closeEvent, erroEvent);
    }

    public void ShowFeelAd(Action closeEvent, Action erroEvent)
    {
        if (HNSingleton<PersonalInfo>.Instance.ShowFullAdCount >= Ceiling("FullScreenADCeiling"))
            return;
        HNSingleton<PersonalInfo>.Instance.ShowFullAdCount++;
        HNSingleton<PersonalInfo>.Instance.ShowFullAdTime = TimeManager.GetNowTimeInt();
        NativeAd.ShowNativeVedio(closeEvent, erroEvent);
    }

    public void ShowBanner()
    {
        NativeAd.ShowNativeVedio(null, null);
    }

    public void CleanNativeView()
    {
        NativeAd.CleanNativeView();
    }

    private int Ceiling(string constant)
    {
        return HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == constant).value1;
    }
}
