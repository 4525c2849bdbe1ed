using AnyThinkAds.ATADS;
using AnyThinkAds.Api;
using UnityEngine;
using System.Collections.Generic;
using AnyThinkAds.ATEvent;

public static class NativeAd
{
    public static string mPlacementId_native_all = "YOUR_NATIVE_PLACEMENT_ID";


    /// <summary>
    /// 是否开启自动展示原生广告
    /// </summary>
    public static bool isAutoShow= false;

    public static bool isShow = false;
    private static ATNativeCallbackListener callbackListener;
    private static ATNativeAdView anyThinkNativeAdView;
    public static bool IsLoad=false;

    /// <summary>
    /// 当前原生广告加载状态
    /// </summary>
    /// <returns></returns>
    public static bool IsRead()
    {
#if !UNITY_EDITOR
        return ATNativeAd.Instance.hasAdReady(mPlacementId_native_all);
#else
        return true;
#endif
    }
    /// <summary>
    /// 加载原生广告
    /// </summary>
    public static void LoadNative()
    {
        if(IsRead()||IsLoad)
        {
            return;
        }
        IsLoad = true;
        if (HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas != null)
        {
            if (HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas.Find(data => data.source_type == "FeedAd") != null)
            {
                mPlacementId_native_all = HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas.Find(data => data.source_type == "FeedAd")?.application_id;
            }
        }
      
        if (callbackListener == null)
        {
            callbackListener = new ATNativeCallbackListener();
            ATNativeAd.Instance.setListener(callbackListener);
        }
        var width = UIToolsTip.Instance.getPixel2Screen(700);
        var height = UIToolsTip.Instance.getPixel2Screen(580);
       Dictionary<string, object> localExtra = new Dictionary<string, object>();

        ATSize adSize = new ATSize(width, height);
        localExtra.Add(ATNativeAdLoadingExtra.kATNativeAdLoadingExtraNativeAdSizeStruct, adSize);
        //开始请求信息流广告
       ATNativeAd.Instance.loadNativeAd(mPlacementId_native_all, localExtra);
    }

  
    /// <summary>
    /// 展示原生广告大图
    /// </summary>
    public static void ShowNativeVedio(System.Action closeEvent, System.Action erroEvent)
    {
        Debug.Log("显示原生广告" + IsRead());
        if (!IsRead())
        {
            isAutoShow = false;
            LoadNative();
            return;
        }
        isShow = true;
        // In the editor an ad counts as ready before any LoadNative has set the listener.
        if (callbackListener == null) ATNativeAd.Instance.setListener(callbackListener = new ATNativeCallbackListener());
        callbackListener.AddEvent(closeEvent, erroEvent);
        Debug.Log("显示信息流");
        if (anyThinkNativeAdView == null)
        {
            anyThinkNativeAdView = new ATNativeAdView(SetNativeConfig());
        }
            ATManager.anyThinkNativeAdView = anyThinkNativeAdView;
        ATNativeAd.Instance.renderAdToScene(mPlacementId_native_all, anyThinkNativeAdView);
        Debug.Log("native show:" + Screen.height + "," + Screen.width);

    }
    /// <summary>
    /// 自定义原生样式
    /// </summary>
    /// <returns></returns>
    static ATNativeConfig SetNativeConfig()
    {
        ATNativeConfig nativeConfig = new ATNativeConfig();
        string textColor = "#ffffff";
        string subTextColor = "#000000";

        nativeConfig.parentProperty = new ATNativeItemProperty(0, (int)(Screen.height * 0.68f), Screen.width, (int)(Screen.height * 0.32f), textColor, subTextColor, 17);

        //Advertising logo
        nativeConfig.adLogoProperty = new ATNativeItemProperty(0, 0, UIToolsTip.Instance.getPixel2Screen(90), UIToolsTip.Instance.getPixel2Screen(60), textColor, subTextColor, 17);


        //App Icon
        nativeConfig.appIconProperty = new ATNativeItemProperty(
            0
            , UIToolsTip.Instance.getPixel2Screen(100)
            , UIToolsTip.Instance.getPixel2Screen(180)
            , UIToolsTip.Instance.getPixel2Screen(150)
            , textColor
            , subTextColor
            , 17);

        //Call to action
        nativeConfig.ctaButtonProperty = new ATNativeItemProperty(
            30
            , UIToolsTip.Instance.getPixel2Screen(480)
            , UIToolsTip.Instance.getPixel2Screen(600)
            , UIToolsTip.Instance.getPixel2Screen(200)
            , "#ff21bcab"
            , "#ffffff"
            , 17);

        //Description
        nativeConfig.descProperty = new ATNativeItemProperty(
            0
            , UIToolsTip.Instance.getPixel2Screen(460)
            , UIToolsTip.Instance.getPixel2Screen(700)
            , UIToolsTip.Instance.getPixel2Screen(140)
            , textColor
            , "#777777"
            , 10);


        //Image
        nativeConfig.mainImageProperty = new ATNativeItemProperty(
            10
            , UIToolsTip.Instance.getPixel2Screen(23)
            , UIToolsTip.Instance.getPixel2Screen(700)
            , UIToolsTip.Instance.getPixel2Screen(410)
            , textColor
            , subTextColor
            , 17);

        //title
        nativeConfig.titleProperty = new ATNativeItemProperty(
            0
            , UIToolsTip.Instance.getPixel2Screen(430)
            , UIToolsTip.Instance.getPixel2Screen(180)
            , UIToolsTip.Instance.getPixel2Screen(150)
            , textColor
            , subTextColor
            , 12);



        return nativeConfig;
    }

    public static void CleanNativeView()
    {
        if(isAutoShow)
        {
            isAutoShow = false;
        }
        if (!isShow)
            return;
        ATNativeAd.Instance.cleanAdView(mPlacementId_native_all, anyThinkNativeAdView);
        callbackListener.CloseATNative();
    }
}
