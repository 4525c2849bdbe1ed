/*
 * Loads and shows rewarded videos through ATRewardedVideo and turns its callbacks into reporting
 * and a reward request to the game server. RewardAd keeps shared static state: the placement id,
 * an IsLoad flag for a request in flight, and an isAutoShow flag for a show asked for before an ad
 * was ready. The listener is created and registered on the first load. On close, the listener
 * reports revenue, asks the server to grant the reward, runs the caller's close action from the
 * request's callback, and starts the next load.
 */
using AnyThinkAds.Api;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class RewardAd
{
    /// <summary>
    /// Stays at this value until curAdvertIdDatas holds an entry whose source_type is "RewardAd".
    /// </summary>
    private static string mPlacementId_rewardvideo_all = "YOUR_PLACEMENT_ID";
    private static ATRewardVideoCallbackListener callbackListener;
    public static bool IsLoad = false;
    public static bool isAutoShow = false;
    public static bool IsRead()
    {
        return ATRewardedVideo.Instance.hasAdReady(mPlacementId_rewardvideo_all);
    }
    public static void LoadRewardAdVideo()
    {
        if(HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas != null)
        {
            if (HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas.Find(data => data.source_type == "RewardAd") != null)
            {
                // The first matching entry's application_id replaces the placement id on every
                // load.
                mPlacementId_rewardvideo_all = HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas.Find(data => data.source_type == "RewardAd")?.application_id;
            }
        }
   
        // Skips if an ad is ready or a request is in flight; onRewardedVideoAdLoaded and
        // onRewardedVideoAdLoadFail clear IsLoad.
        if (IsRead() || IsLoad) return;

        IsLoad = true;
        if (callbackListener == null)
        {
            callbackListener = new ATRewardVideoCallbackListener();
            //设置视频广告播放过程的回调监听
            ATRewardedVideo.Instance.setListener(callbackListener);
        }
       
        Dictionary<string, string> tps_map = new Dictionary<string, string>();
        tps_map.Add("rv", "1");
        ATRewardedVideo.Instance.loadVideoAd(mPlacementId_rewardvideo_all, tps_map);
    }
    public static void ShowRewardVideo(Action closeEvent, Action erroEvent)
    {
        // Before the first LoadRewardAdVideo there is no listener, so the call returns and neither
        // action ever runs.
        if (callbackListener == null)
            return;
        // The actions are stored before the readiness check, so an automatic show after loading
        // still gets them.
        callbackListener.AddEvent(closeEvent, erroEvent);
        if (!IsRead())
        {
            // If a load is already in flight, LoadRewardAdVideo returns early, but the flag stays
            // set, so that load's success shows the ad.
            isAutoShow = true;
            LoadRewardAdVideo();
            return;  
        }
        BuriedPointCtl.SendTackEvent("ad_reward_request");
        ATRewardedVideo.Instance.showAd(mPlacementId_rewardvideo_all);
    }

}
internal class ATRewardVideoCallbackListener : ATRewardedVideoListener
{
    private event Action closeRewardADEvent;
    private event Action loadRewardErroEvent;


    /// <summary>
    /// Replaces the previous pair rather than adding to it.
    /// </summary>
    public void AddEvent(Action closeEvent, Action erroEvent)
    {
        closeRewardADEvent = closeEvent;
        loadRewardErroEvent = erroEvent;
    }

    public void onRewardedVideoAdLoaded(string unitId)
    {
        Debug.Log("激励视屏加载成功");
        // Runs directly in the callback, not through Loom like the other handlers.
        RewardAd.IsLoad = false;
        if (RewardAd.isAutoShow)
        {
            RewardAd.isAutoShow = false;
            // Passes back its own stored actions, so AddEvent stores the same pair again. Clearing
            // the flag first lets the re-entered call, with an ad now ready, show it instead of
            // loading again.
            RewardAd.ShowRewardVideo(closeRewardADEvent,loadRewardErroEvent);
        }
    }
    public void onRewardedVideoAdLoadFail(string unitId, string code, string message)
    {
        // Clearing the flag lets the next LoadRewardAdVideo send a fresh request.
        RewardAd.IsLoad = false;
        Loom.Instance().MainFunction(() =>
        {
            if (loadRewardErroEvent != null)
                loadRewardErroEvent();
        });

        Debug.Log("激励视屏unitId为" + unitId + ",code为" + code + "加载失败,原因:" + message);
    }
    public void onRewardedVideoAdPlayStart(string unitId, ATCallbackInfo callbackInfo)
    {
        Loom.Instance().MainFunction(() =>
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            BuriedPointCtl.SendTackEvent(string.Format("reward_{0}_S", HNSingleton<PersonalInfo>.Instance.rewardType), param);
            // Counts play starts, not completed views.
            HNSingleton<PersonalInfo>.Instance.ShowRewardCount++;
        });
        Debug.Log("激励视屏unitId为:" + unitId + "开始播放");
    }
    public void onRewardedVideoAdPlayEnd(string unitId, ATCallbackInfo callbackInfo)
    {
        Debug.Log("激励视屏unitId为:" + unitId + "播放结束");
    }
    public void onRewardedVideoAdPlayFail(string unitId, string code, string message)
    {
        // A playback failure reaches the same error action as a load failure; IsLoad is not
        // changed here.
        Loom.Instance().MainFunction(() =>
        {
            if (loadRewardErroEvent != null)
                loadRewardErroEvent();
        });
        Debug.Log("激励视屏unitId为" + unitId + ",code为" + code + "播放失败,原因:" + message);
    }
    /// <summary>
    /// isReward is not read, so the server reward request is sent on every close.
    /// </summary>
    public void onRewardedVideoAdPlayClosed(string unitId, bool isReward, ATCallbackInfo callbackInfo)
    {
        Loom.Instance().MainFunction(() =>
        {

            Dictionary<string, object> param = new Dictionary<string, object>();
            if (callbackInfo != null)
            {
                param.Add("af_revenue", callbackInfo.publisher_revenue.ToString());
                param.Add("af_currency", callbackInfo.currency);
                Debug.Log(string.Format("onRewardedVideoAdPlayClosed,{0},{1},{2}", callbackInfo.publisher_revenue.ToString(), callbackInfo.currency, callbackInfo.publisher_revenue));
                ClientNET.Instance.ReportADData("RewardVideo", (int)(HNSingleton<PersonalInfo>.Instance.rewardType), callbackInfo.publisher_revenue.ToString(), callbackInfo.currency, HNSingleton<PersonalInfo>.Instance.rewardType.ToString());

            }
            BuriedPointCtl.SendTackEvent("ad_reward_success", param);

           ExpressRewardAdData adData = HNSingleton<PersonalInfo>.Instance.ExpressRewardAdDatas;
            // The mask stays up until CallRewardVideoPlayEnd hides it.
            UIToolsTip.Instance.ShowMaskImg(true);
            ClientNET.Instance.RequestRewardVideoPlayEnd(adData.reward_name, adData.reward_amount, adData.user_id, callbackInfo.id , adData.extra, CallRewardVideoPlayEnd);
            Debug.LogError("激励视屏回调信息" + callbackInfo.getOriginJSONString());
            // Clears any pending automatic show before preloading, so the next ad is loaded but
            // not shown.
            RewardAd.isAutoShow = false;
            RewardAd.LoadRewardAdVideo();
            HNSingleton<PersonalInfo>.Instance.LastPlayAD = TimeManager.GetNowTimeInt();
        });
        
    }
    public void onRewardedVideoAdPlayClicked(string unitId, ATCallbackInfo callbackInfo)
    {
        Loom.Instance().MainFunction(() =>
        {
            Debug.Log("激励视屏unitId为:" + unitId + "被点击");
            BuriedPointCtl.SendTackEvent("ad_reward_clicked");
            Dictionary<string, object> param = new Dictionary<string, object>();

            BuriedPointCtl.SendTackEvent(string.Format("reward_{0}_C", HNSingleton<PersonalInfo>.Instance.rewardType), param);
        });
        
    }
    /// <summary>
    /// Left empty; the reward is requested from onRewardedVideoAdPlayClosed instead.
    /// </summary>
    public void onReward(string unitId, ATCallbackInfo callbackInfo)
    {

    }

    private void CallRewardVideoPlayEnd(RequestCallBackData data)
    {
        // Runs as the reward request's callback: it hides the mask from the close handler, then
        // runs the caller's close action.
        UIToolsTip.Instance.ShowMaskImg(false);
        if (closeRewardADEvent != null)
            closeRewardADEvent();
    }
}
