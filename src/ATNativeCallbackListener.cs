/*
 * Receives native ad SDK callbacks and turns them into game effects, mostly by queuing work
 * through Loom.Instance().MainFunction. It shares static flags with NativeAd: IsLoad is cleared on
 * both load outcomes, isAutoShow marks a show that was asked for before an ad was ready, and
 * isShow is set on impression. AddEvent stores the caller's close and error actions. onAdLoaded
 * hands them back to NativeAd.ShowNativeVedio when an automatic show is pending, and onAdLoadFail
 * runs the error action. An impression records the time, reports revenue and tracking events, then
 * starts loading the next ad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AnyThinkAds.Api;

internal class ATNativeCallbackListener : ATNativeAdListener
{
    private event Action closeNativeEvent;
    private event Action loadNativeErroEvent;
    /// <summary>
    /// Plain assignment rather than +=, so each call drops the previous pair and only the latest
    /// caller is notified.
    /// </summary>
    public void AddEvent(Action closeEvent, Action erroEvent)
    {
        closeNativeEvent = closeEvent;
        loadNativeErroEvent = erroEvent;
    }

    /// <summary>
    /// Does nothing until AddEvent has stored a close action.
    /// </summary>
    public void CloseATNative()
    {
        if(closeNativeEvent!=null)
        closeNativeEvent();
    }

    public void onAdLoaded(string placementId)
    {
        Loom.Instance().MainFunction(() =>
        {
            NativeAd.IsLoad = false;
            // Clearing the flag before the show means a later load does not trigger a second
            // automatic show.
            if (NativeAd.isAutoShow)
            {
                NativeAd.isAutoShow = false;
                NativeAd.ShowNativeVedio(closeNativeEvent, loadNativeErroEvent);
            }
            Debug.Log("Developer onAdLoaded------:" + placementId);
        });
    }

    public void onAdLoadFail(string placementId, string code, string message)
    {
        Loom.Instance().MainFunction(() =>
        {
            // The failed load is over too, so the next LoadNative may start one.
            NativeAd.IsLoad = false;
            if (loadNativeErroEvent != null)
                loadNativeErroEvent();
        });
        
        Debug.Log("Developer onAdLoadFail------:" + placementId + "--code:" + code + "--msg:" + message);
    }

    public void onAdImpressed(string placementId, ATCallbackInfo callbackInfo)
    {
        // Set at once in the callback, outside the queued main-thread block.
        NativeAd.isShow = true;
        Loom.Instance().MainFunction(() =>
        {
            HNSingleton<PersonalInfo>.Instance.ShowNativeTime = TimeManager.GetNowTimeInt();
            Dictionary<string, object> param = new Dictionary<string, object>();
            // Revenue goes out only when callback info is present; otherwise ad_native_success is
            // still sent, with an empty parameter dictionary.
            if (callbackInfo != null)
            {
                param.Add("af_revenue", callbackInfo.publisher_revenue.ToString());
                param.Add("af_currency", callbackInfo.currency);
                ClientNET.Instance.ReportADData("Native", 1, callbackInfo.publisher_revenue.ToString(), callbackInfo.currency, HNSingleton<PersonalInfo>.Instance.CurPanelType.ToString());
            }
            Debug.LogError("信息流回调信息" + callbackInfo?.getOriginJSONString());
            BuriedPointCtl.SendTackEvent("ad_native_success", param);
            Debug.Log("Developer onAdImpressed------:" + placementId);
            Dictionary<string, object> dics = new Dictionary<string, object>();
            // The event name embeds the current panel type, with _S for shown and _C for clicked.
            BuriedPointCtl.SendTackEvent(string.Format("native_{0}_S", HNSingleton<PersonalInfo>.Instance.CurPanelType), dics);
            // Preloads the next native ad as soon as one is seen.
            NativeAd.LoadNative();
        });
        
    }

    public void onAdClicked(string placementId, ATCallbackInfo callbackInfo)
    {
        Loom.Instance().MainFunction(() =>
        {
            BuriedPointCtl.SendTackEvent("ad_native_clicked");
            Debug.Log("Developer onAdImpressed------:" + placementId);
            Dictionary<string, object> dics = new Dictionary<string, object>();
            BuriedPointCtl.SendTackEvent(string.Format("native_{0}_C", HNSingleton<PersonalInfo>.Instance.CurPanelType), dics);
        });
        
    }

    public void onAdVideoStart(string placementId)
    {
        Loom.Instance().MainFunction(() =>
        {
            Dictionary<string, object> dics = new Dictionary<string, object>();
            // Sends the same native_{panel}_S event as onAdImpressed.
            BuriedPointCtl.SendTackEvent(string.Format("native_{0}_S", HNSingleton<PersonalInfo>.Instance.CurPanelType), dics);
        });
       Debug.Log("Developer onAdVideoStart------:" + placementId);
    }

    public void onAdVideoEnd(string placementId)
    {
        Debug.Log("Developer onAdVideoEnd------:" + placementId);
    }

    public void onAdVideoProgress(string placementId, int progress)
    {
        Debug.Log("Developer onAdVideoProgress------:" + placementId);
    }

    public void onAdCloseButtonClicked(string placementId, ATCallbackInfo callbackInfo)
    {
        Debug.Log("Developer onAdCloseButtonClicked------:" + placementId);
    }
}
