/// <summary>
/// The banner is the native ad drawn along the bottom of the screen, so it loads through NativeAd.
/// </summary>
public static class BannerAd
{
    public static void LoadBanner()
    {
        NativeAd.LoadNative();
    }
}
