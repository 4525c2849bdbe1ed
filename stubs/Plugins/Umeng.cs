// Stand-in for the Umeng analytics SDK (Umeng.Analytics): records the app's lifecycle calls in the log.
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static void onPause() => Debug.Log("[Umeng] onPause");
        public static void onResume() => Debug.Log("[Umeng] onResume");
        public static void onKillProcess() => Debug.Log("[Umeng] onKillProcess");
    }
}
