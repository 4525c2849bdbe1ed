using System.Collections.Generic;

/// <summary>
/// Analytics events ("buried points"), handed to TalkingData.
/// </summary>
public static class BuriedPointCtl
{
    public static void SendTackEvent(string name, Dictionary<string, object> properties = null)
    {
        TalkingDataGA.OnEvent(name, properties);
    }
}
