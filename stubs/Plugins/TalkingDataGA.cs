// Stand-in for the TalkingData game analytics SDK (TalkingDataGA): device id from the DEVICE_ID setting, events recorded in the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TalkingDataGA
{
    public static string GetDeviceId() => Environment.GetEnvironmentVariable("DEVICE_ID") is string id && id.Length > 0 ? id : "device-" + Environment.MachineName;

    public static void OnEvent(string actionId, Dictionary<string, object> parameters) =>
        Debug.Log("[TalkingData] OnEvent " + actionId + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
}
