// Stand-in for the LanberelPlugins social plug-in: WeChat authorization and share, vibration, app version code.
using System;
using UnityEngine;

namespace LanberelPlugins
{
    public enum Platform { WEIXIN }

    public static class Social
    {
        public const string AppId = "wx-demo-app";

        static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) is string v && v.Length > 0 ? v : fallback;

        // Answers with the authorization code of the WECHAT_CODE setting and the app id.
        public static void Authorize(Platform platform, Action<string, string> callback)
        {
            Debug.Log("[Social] Authorize " + platform);
            callback(Setting("WECHAT_CODE", "wxcode-demo"), AppId);
        }

        // Set by a test only: the user cancels the share.
        public static bool ShareFails;

        // The callback gets (code, msg); a non-empty code means shared.
        public static void DirectShare(Platform platform, string title, string imagePath, string text, string url, Action<string, string> callback)
        {
            Debug.Log("[Social] DirectShare " + platform + " " + title + " | " + text + " | " + url);
            if (ShareFails) callback("", "cancelled");
            else callback("0", "shared");
        }

        public static void PlayVibration() => Debug.Log("[Social] PlayVibration");

        public static int getAppVersionCode() => int.TryParse(Setting("APP_VERSION_CODE", "100"), out int code) ? code : 100;
    }
}

namespace LanberelPlugins.Bean
{
    // The game imports this namespace without using a type of it; a namespace reaches another assembly only through a type.
    internal static class Marker { }
}
