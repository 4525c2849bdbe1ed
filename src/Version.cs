/*
 * Version data filled by PersonalInfo.GetGameVersion. Either part is left null when the server
 * sends it empty.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VersionData
{
    public List<PushVersionData> PushVersion;
    public GameVersionData GameVersion;
}

[System.Serializable]
public class PushVersionData
{
    /// <summary>
    /// Must parse as an int. The entry matching the app version code sets IsExamine when its
    /// Pushing is 0.
    /// </summary>
    public string Version;
    public string Platform;
    public int Pushing;
    public int Method;
}
[System.Serializable]
public class GameVersionData
{
    public int id;
    public string platform;
    public string version;
    public string share_url;
    public int force_update;
    public string resource;
}
