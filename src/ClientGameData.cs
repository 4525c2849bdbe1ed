using System.Collections.Generic;

/// <summary>
/// The client data UIToolsTip.UpdateGameData uploads; base64 counters are held as plain ints.
/// </summary>
[System.Serializable]
public class ClientGameData
{
    public int Level;
    public int ADCount;
    public bool IsFirstLogin;
    public int LuckPrizeWheelCount;
    public int RedBagCount;
    public int MaxScore;
    /// <summary>
    /// Day number (TimeManager.GetNowTimeDayInt) of the upload.
    /// </summary>
    public int LastOfflineTime;
    public int curExp;
    public string PlayerAddress;
    public int PrizeWheelCount;
    public int RotatePropCount;
    public int RefreshPropCount;
    public string RealName;
    public string PhoneNum;
    public string Address;
    public int RedPerGame;
    public bool MusicIsOn;
    public bool SoundIsOn;
    public bool ShokIsOn;
    public int CurHealth;
    /// <summary>
    /// Unix seconds of the upload.
    /// </summary>
    public int LastQuitTime;
    public int HealthADCeiling;
    public int ShowRewardCount;
    public int ShowIntersitialCount;
    public int ShowFullAdCount;
    public int ShowNativeCount;
    public List<PrizeWheelSaveData> PrizeWheelSaveDatas;
    public List<OnlineReceiveData> OnlineReceiveList;
}
