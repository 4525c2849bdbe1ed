// Stand-in for the AnyThink (TopOn) ads SDK: rewarded video and native ads that load on a later frame and play at once.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AnyThinkAds.Api
{
    public class ATCallbackInfo
    {
        public string id = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Every callback reports the same revenue and currency here, while the SDK fills them from
        /// what the ad network reports for each impression.
        /// </summary>
        public double publisher_revenue = 0.01;
        public string currency = "CNY";
        public string getOriginJSONString() => "{\"id\":\"" + id + "\",\"publisher_revenue\":" + publisher_revenue.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"currency\":\"" + currency + "\"}";
    }

    public interface ATRewardedVideoListener
    {
        void onRewardedVideoAdLoaded(string unitId);
        void onRewardedVideoAdLoadFail(string unitId, string code, string message);
        void onRewardedVideoAdPlayStart(string unitId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayEnd(string unitId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayClosed(string unitId, bool isReward, ATCallbackInfo callbackInfo);
        void onReward(string unitId, ATCallbackInfo callbackInfo);
    }

    public interface ATNativeAdListener
    {
        void onAdLoaded(string placementId);
        void onAdLoadFail(string placementId, string code, string message);
        void onAdImpressed(string placementId, ATCallbackInfo callbackInfo);
    }

    public struct ATSize
    {
        public int width, height;
        public ATSize(int width, int height) { this.width = width; this.height = height; }
    }

    public static class ATNativeAdLoadingExtra
    {
        public const string kATNativeAdLoadingExtraNativeAdSizeStruct = "size";
    }

    public class ATNativeItemProperty
    {
        public int x, y, width, height, textSize;
        public string backgroundColor, textColor;
        public ATNativeItemProperty(int x, int y, int width, int height, string backgroundColor, string textColor, int textSize)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
            this.backgroundColor = backgroundColor; this.textColor = textColor; this.textSize = textSize;
        }
    }

    public class ATNativeConfig
    {
        public ATNativeItemProperty parentProperty, adLogoProperty, appIconProperty, ctaButtonProperty, descProperty, mainImageProperty, titleProperty;
    }

    public class ATNativeAdView
    {
        public ATNativeConfig config;
        internal GameObject shown;
        public ATNativeAdView(ATNativeConfig config) { this.config = config; }
    }

    public class ATRewardedVideo
    {
        public static readonly ATRewardedVideo Instance = new ATRewardedVideo();
        ATRewardedVideoListener listener;
        readonly HashSet<string> ready = new HashSet<string>();
        // Set by tests: no fill, loads answer "load failed".
        public static bool FailLoads;
        // Loaded ads go with the app.
        ATRewardedVideo() { EngineHost.Resetting += ready.Clear; }

        public void setListener(ATRewardedVideoListener listener) { Debug.Log("[AnyThink] ATRewardedVideo.setListener"); this.listener = listener; }

        public void loadVideoAd(string placementId, Dictionary<string, string> extra)
        {
            Debug.Log("[AnyThink] ATRewardedVideo.loadVideoAd " + placementId);
            AnyThinkAds.ATEvent.ATEventQueue.Later(() =>
            {
                if (FailLoads) { listener?.onRewardedVideoAdLoadFail(placementId, "4001", "no fill"); return; }
                ready.Add(placementId);
                listener?.onRewardedVideoAdLoaded(placementId);
            });
        }

        public bool hasAdReady(string placementId) => ready.Contains(placementId);

        /// <summary>
        /// Plays even when no ad is loaded and always grants the reward, whereas the SDK cannot
        /// show an ad it has not loaded.
        /// </summary>
        public void showAd(string placementId)
        {
            Debug.Log("[AnyThink] ATRewardedVideo.showAd " + placementId);
            ready.Remove(placementId);
            var info = new ATCallbackInfo();
            Debug.Log("[AnyThink] rewarded video played " + info.getOriginJSONString());
            listener?.onRewardedVideoAdPlayStart(placementId, info);
            listener?.onReward(placementId, info);
            listener?.onRewardedVideoAdPlayEnd(placementId, info);
            listener?.onRewardedVideoAdPlayClosed(placementId, true, info);
        }
    }

    public class ATNativeAd
    {
        public static readonly ATNativeAd Instance = new ATNativeAd();
        ATNativeAdListener listener;
        readonly HashSet<string> ready = new HashSet<string>();
        // Set by tests: no fill, loads answer "load failed".
        public static bool FailLoads;
        ATNativeAd() { EngineHost.Resetting += ready.Clear; }

        public void setListener(ATNativeAdListener listener) { Debug.Log("[AnyThink] ATNativeAd.setListener"); this.listener = listener; }

        /// <summary>
        /// extra is ignored, so the size given under ATNativeAdLoadingExtra has no effect here,
        /// whereas the SDK requests a native ad of that size.
        /// </summary>
        public void loadNativeAd(string placementId, Dictionary<string, object> extra)
        {
            Debug.Log("[AnyThink] ATNativeAd.loadNativeAd " + placementId);
            AnyThinkAds.ATEvent.ATEventQueue.Later(() =>
            {
                if (FailLoads) { listener?.onAdLoadFail(placementId, "4001", "no fill"); return; }
                ready.Add(placementId);
                listener?.onAdLoaded(placementId);
            });
        }

        public bool hasAdReady(string placementId) => ready.Contains(placementId);

        /// <summary>
        /// Only a text label is made, centred on the parent rectangle; the other item properties,
        /// colours and text size are ignored, whereas the SDK lays out title, icon, image, button
        /// and logo from them.
        /// </summary>
        public void renderAdToScene(string placementId, ATNativeAdView view)
        {
            Debug.Log("[AnyThink] ATNativeAd.renderAdToScene " + placementId);
            ready.Remove(placementId);
            if (view.shown != null) UnityEngine.Object.Destroy(view.shown);
            // The SDK draws its own view over the game, in the rectangle of parentProperty (top-left origin).
            var p = view.config.parentProperty;
            var go = new GameObject("NativeAd");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.transform.position = new Vector3(p.x + p.width / 2f, Screen.height - p.y - p.height / 2f, 0);
            go.AddComponent<Text>().text = "Ad " + placementId;
            view.shown = go;
            listener?.onAdImpressed(placementId, new ATCallbackInfo());
        }

        public void cleanAdView(string placementId, ATNativeAdView view)
        {
            Debug.Log("[AnyThink] ATNativeAd.cleanAdView " + placementId);
            if (view.shown != null) UnityEngine.Object.Destroy(view.shown);
            view.shown = null;
        }
    }
}

namespace AnyThinkAds.ATEvent
{
    // Answers that the SDK gives on a later frame (EngineHost.Ticked).
    internal static class ATEventQueue
    {
        static readonly List<Action> pending = new List<Action>();
        static bool hooked;

        internal static void Later(Action a)
        {
            if (!hooked) { hooked = true; EngineHost.Ticked += dt => { var now = pending.ToArray(); pending.Clear(); foreach (var p in now) p(); }; }
            pending.Add(a);
        }
    }
}

namespace AnyThinkAds.ATADS
{
    // The game imports this namespace without using a type of it; a namespace reaches another assembly only through a type.
    internal static class Marker { }
}
