// Stand-in for the Tracking (Reyun) attribution SDK: records logins and events in the log.
using System.Collections.Generic;
using UnityEngine;

public class Tracking
{
    public static readonly Tracking Instance = new Tracking();

    public void login(string accountId) => Debug.Log("[Tracking] login " + accountId);

    // The game sends no extra data.
    public void setEvent(string eventName, Dictionary<string, string> extra = null) => Debug.Log("[Tracking] setEvent " + eventName);
}
