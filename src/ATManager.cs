using AnyThinkAds.Api;

/// <summary>
/// Holds the native ad view NativeAd renders into.
/// </summary>
public static class ATManager
{
    public static ATNativeAdView anyThinkNativeAdView;
}
