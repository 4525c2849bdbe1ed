/*
 * Counts down the cooldown before a red packet can be claimed, with claims capped by a daily limit
 * taken from SystemConstantList. On Start it reads that limit and chooses between a fresh-day
 * reset, a resumed countdown and an idle state. Update then lowers the remaining seconds about
 * once per second and writes them to the main UI button. When the countdown ends it stores zero in
 * cDPackDatas and saves the data to the server. UpdataUI hides the button once today's count
 * equals the cap; otherwise it shows either the claimable state or the remaining time.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 在线领取、cd红包、对应解锁类
/// </summary>
public class OnlineRedControl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the instance that woke most recently.
    /// </summary>
    public static OnlineRedControl Instance;

    int CDPackTime;
    int CDpackCeiling;//次数上线
    bool IsStart;
    float elapsed;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        initOnlineData();
    }

    void initOnlineData()
    {
        CDpackCeiling = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "CDpackCeiling").value1;

        // A day value differing from today means a new day, which starts the day's count again,
        // restarts the full cooldown and saves both to the server at once.
        if (HNSingleton<PersonalInfo>.Instance.LastOfflineTime != TimeManager.GetNowTimeDayInt())
        {
            HNSingleton<PersonalInfo>.Instance.cDPackDatas.RedPackCount = 0;
            HNSingleton<PersonalInfo>.Instance.cDPackDatas.CDPackTime = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "CDPackTime").value1;
            CDPackTime = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "CDPackTime").value1;
            IsStart = true;
            //保存CD红包数据
            ClientNET.Instance.RequestSaveGameData(GameModular.CDPack.ToString(), JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.cDPackDatas));
        }
        else
        {
            // When today's count already equals the cap, no countdown runs.
            if (CDpackCeiling == HNSingleton<PersonalInfo>.Instance.cDPackDatas.RedPackCount)
            {
                IsStart = false;
            }
            else
            {
                CDPackTime = HNSingleton<PersonalInfo>.Instance.cDPackDatas.CDPackTime;
                // A saved time of zero or less means the packet finished counting earlier and is
                // ready to claim.
                if (CDPackTime <= 0)
                {
                    IsStart = false;
                }
                else
                {
                    IsStart = true;
                }
            }
        }
        UpdataUI();
    }

    private void Update()
    {
        if (IsStart == true)
        {
            elapsed += UnityEngine.Time.deltaTime;
            // Resetting to zero instead of subtracting one drops the extra fraction, so each tick
            // takes slightly more than a second; at 60 fps that is about 61 frames.
            if (elapsed > 1)
            {
                elapsed = 0;
                CDPackTime--;
                if(UIManager.Instance != null && UIManager.Instance.CDPackBtnTxt != null)
                {
                    UIManager.Instance.CDPackBtnTxt.text = TimeManager.ConversionDisplayTime(CDPackTime);
                }
                if (CDPackTime <= 0)
                {
                    // CDPackTime is already zero or below here, so UpdataUI shows the claim state
                    // before the value is clamped to zero.
                    UpdataUI();
                    CDPackTime = 0;
                    IsStart = false;
                    HNSingleton<PersonalInfo>.Instance.cDPackDatas.CDPackTime = CDPackTime;
                    //保存CD红包数据
                    ClientNET.Instance.RequestSaveGameData(GameModular.CDPack.ToString(), JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.cDPackDatas));
                }
            }
        }
    }

    //跨天更新
    public void UpdateOnlineData()
    {
        // Restarts a full cooldown unless the cap is reached. In that case CDPackTime keeps its
        // current value, which is still stored and saved below.
        if (CDpackCeiling == HNSingleton<PersonalInfo>.Instance.cDPackDatas.RedPackCount)
        {
            IsStart = false;
        }
        else
        {
            IsStart = true;
            CDPackTime = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "CDPackTime").value1;
        }
        HNSingleton<PersonalInfo>.Instance.cDPackDatas.CDPackTime = CDPackTime;
        //保存CD红包数据
        ClientNET.Instance.RequestSaveGameData(GameModular.CDPack.ToString(), JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.cDPackDatas));
        UpdataUI();

    }

    /// <summary>
    /// Does nothing if UIManager or its button is missing. While IsExamine is true, a finished
    /// countdown makes the button interactable without showing it or its red dot.
    /// </summary>
    public void UpdataUI()
    {
        if (UIManager.Instance != null && UIManager.Instance.CDPackBtn != null)
        {
            if (CDpackCeiling == HNSingleton<PersonalInfo>.Instance.cDPackDatas.RedPackCount)
            {
                Debug.Log("隐藏CD红包+CDpackCeiling" + CDpackCeiling);
                UIManager.Instance.CDPackBtn.gameObject.SetActive(false);
            }
            else
            {
                if (CDPackTime <= 0)
                {
                    Debug.Log("显示CD红包");
                    UIManager.Instance.CDPackBtn.interactable = true;
                    if (!HNSingleton<PersonalInfo>.Instance.IsExamine)
                    {
                        UIManager.Instance.CDPackBtn.gameObject.SetActive(true);
                        UIManager.Instance.CDPackReddot.gameObject.SetActive(true);
                        UIManager.Instance.CDPackBtnTxt.text = "领取";
                    }
                }
                else
                {
                    UIManager.Instance.CDPackBtn.interactable = false;
                    UIManager.Instance.CDPackReddot.gameObject.SetActive(false);
                    UIManager.Instance.CDPackBtnTxt.text = TimeManager.ConversionDisplayTime(CDPackTime);
                }
            }
        }
    }
}

[System.Serializable]
public class OnlineReceiveData
{
    public int id;//ID
    public int isReceive;//是否已领取 0为未领取 1可领取 2已领取
    public int OnlineRemainingTime;//在线剩余时间
    public int MaxOnlineTime;//最大在线时间
}
