/*
 * Creates the leaderboard panel from a prefab under the game canvas on first access, and on Open
 * looks up its child widgets once, shows the day board with the player's own row, and may open the
 * previous-ranking panel when a history entry has Status 1. The day, week and total toggles each
 * run UpdatePoolUI, then the matching Load*Item method, then UpdatePlayerUI. That order matters
 * because UpdatePoolUI sets the money field that week rows use for their rewards. Rows, the
 * player's entry and pool rewards are all read from the PersonalInfo singleton. The panel itself
 * keeps only the shown board type, pool amounts and a click timestamp.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;
using LitJson;

public class RankingPanel_New : MonoBehaviour
{
    private static RankingPanel_New instance;
    /// <summary>
    /// Lazily loads the prefab the first time it is read, adds this component to it, and returns
    /// that same instance on later reads.
    /// </summary>
    public static RankingPanel_New Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/RankingPanel_New", GameController.instance?.UICanvas.transform);
                // Zeroing both offsets puts the rect edges exactly on its anchors, so the panel
                // covers the area the prefab's anchors define.
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = go.AddComponent<RankingPanel_New>();
                // The new panel starts hidden and first among its siblings so it draws behind
                // them; Open activates it and moves it to the last sibling.
                go.gameObject.SetActive(false);
                go.transform.SetAsFirstSibling();
            }
            return instance;
        }
    }

    Toggle DayToggle,WeekToggle,MonthToggle,AllToggle;
    Transform WeekpartentTra;
    Transform DaypartentTra;
    Transform TotalCenterTra;
    Transform WeekCenter;
    Transform DayCenter;
    Transform TotalCenter;

    /// <summary>
    /// Guards Find so it runs once, because Find also registers click and value-changed listeners;
    /// running it twice would add each listener again and every click would fire its handler twice.
    /// </summary>
    bool isFind = false;
    void Find()
    {
        if (isFind)
        {
            return;
        }
        isFind = true;
        WeekpartentTra = transform.Find("Bg/WeekCenter/Viewport/Content");
        DaypartentTra = transform.Find("Bg/DayCenter/Viewport/Content");
        TotalCenterTra = transform.Find("Bg/TotalCenter/Viewport/Content");
        WeekCenter = transform.Find("Bg/WeekCenter");
        DayCenter = transform.Find("Bg/DayCenter");
        TotalCenter = transform.Find("Bg/TotalCenter");
        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        // Closing restores the IsMainPanel flag that Open cleared, refreshes the rank red dot
        // through UIManager, then hides the panel without destroying it, so the singleton can be
        // reopened.
        CloseBtn.onClick.AddListener(() => {
            HNSingleton<PersonalInfo>.Instance.IsMainPanel = true;
            UIManager.Instance.UpdateRankRed();
            this.gameObject.SetActive(false);
        });
        RankTxt = transform.Find("Bg/MyRankingItem/RankTxt").GetComponent<Text>();
        NameTxt = transform.Find("Bg/MyRankingItem/NameTxt").GetComponent<Text>();
        PointTxt = transform.Find("Bg/MyRankingItem/PointTxt").GetComponent<Text>();
        RankImg = transform.Find("Bg/MyRankingItem/RankImg").GetComponent<Image>();
        MoneyTxt = transform.Find("Bg/MyRankingItem/RewardTxt/MoneyTxt").GetComponent<Text>();
        HeadIcon = transform.Find("Bg/MyRankingItem/HeadMask/HeadIcon").GetComponent<Image>();

        RewardBtn = transform.Find("Bg/RewardBtn").GetComponent<Button>();
        RewardBtn.onClick.AddListener(OnClickRewardBtn);

        HeadImg = transform.Find("Bg/MyRankingItem/HeadImg").GetComponent<Image>();

        DayToggle = transform.Find("Bg/Group/DayToggle").GetComponent<Toggle>();
        WeekToggle = transform.Find("Bg/Group/WeekToggle").GetComponent<Toggle>();
        MonthToggle = transform.Find("Bg/Group/MonthToggle").GetComponent<Toggle>();
        AllToggle = transform.Find("Bg/Group/AllToggle").GetComponent<Toggle>();
        DayToggle.onValueChanged.AddListener(DayToggleListenet);
        WeekToggle.onValueChanged.AddListener(WeekToggleListenet);
        MonthToggle.onValueChanged.AddListener(MonthToggleListenet);
        AllToggle.onValueChanged.AddListener(AllToggleListenet);

        RankPool = transform.Find("Bg/RankPool").GetComponent<Text>();
        PoolMoney = transform.Find("Bg/RankPool/PoolMoney").GetComponent<Text>();
        PoolBar = transform.Find("Bg/GoldBar/GoldBar2").GetComponent<Image>();
        TitleText2 = transform.Find("Bg/TitleText2").GetComponent<Text>();
        TitleText3 = transform.Find("Bg/TitleText3").GetComponent<Text>();

        OnceBtn = transform.Find("Bg/OnceBtn").GetComponent<Button>();
        OnceBtn.onClick.AddListener(OnceBtnListener);

        MyRankingItemImg = transform.Find("Bg/MyRankingItem").GetComponent<Image>();
    }

    /// <summary>
    /// Timestamp of the last accepted click on OnceBtn, in TimeManager.GetNowTimeInt units; it
    /// starts at 0 so the first click passes.
    /// </summary>
    int lastOnClickTime = 0;
    /// <summary>
    /// Drops clicks that come less than 2 units after the last accepted one: accepted at 100, a
    /// click at 101 is ignored and one at 102 sends a new request.
    /// </summary>
    void OnceBtnListener()
    {
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 2)
        {
            return;
        }
        lastOnClickTime = TimeManager.GetNowTimeInt();
        ClientNET.Instance.RequestLastRanking(CallLastRankBack);
    }
    /// <summary>
    /// Opens the last-ranking panel only when the request reports success; a failed request leaves
    /// the screen unchanged.
    /// </summary>
    void CallLastRankBack(RequestCallBackData data)
    {
        if (data.result)
        {
            LastRankPanel.Instance.Open();
        }
    }

    /// <summary>
    /// CurRankType is the board being shown and lastRantype the board last rendered; toggle
    /// handlers compare them so a board already on screen is not rebuilt.
    /// </summary>
    RankType CurRankType = RankType.RankDay;
    RankType lastRantype = RankType.RankDay;
    /// <summary>
    /// Floor for the pool bar's denominator, replaced by the WeekRankMinMoney constant whenever the
    /// week board is shown; the new value then persists for later day views.
    /// </summary>
    int minPoolMoney = 100;

    /// <summary>
    /// Toggle handlers act only when isOn is true; the toggle being switched off also fires with
    /// false, and ignoring it keeps a switch to one rebuild.
    /// </summary>
    void WeekToggleListenet(bool isOn)
    {
        if (isOn)
        {
            CurRankType = RankType.RankWeek;
            if (lastRantype != CurRankType)
            {
                lastRantype = CurRankType;
                UpdatePoolUI();
                LoadWeekItem();
                UpdatePlayerUI();
            }
        }
    }

    void MonthToggleListenet(bool isOn)
    {
        if (isOn)
        {
            if (lastRantype != CurRankType)
            {
                lastRantype = CurRankType;
                UpdatePoolUI();
                UpdatePlayerUI();
            }
        }
    }

    void AllToggleListenet(bool isOn)
    {
        if (isOn)
        {
            CurRankType = RankType.RankTotal;
            if (lastRantype != CurRankType)
            {
                lastRantype = CurRankType;
                UpdatePoolUI();
                LoadTotalItem();
                UpdatePlayerUI();
            }
        }
    }

    void DayToggleListenet(bool isOn)
    {
        if (isOn)
        {
            CurRankType = RankType.RankDay;
            if (lastRantype != CurRankType)
            {
                lastRantype = CurRankType;
                UpdatePoolUI();
                LoadDayItem();
                UpdatePlayerUI();
            }
        }
    }

    void OnClickRewardBtn()
    {
    }

    /// <summary>
    /// Shows the week scroll view, hides the other two, and fills it with one RankingItem per entry
    /// of the list chosen by CurRankType, numbered from 1.
    /// </summary>
    void LoadWeekItem()
    {
        if (!WeekCenter.gameObject.activeSelf)
        {
            WeekCenter.gameObject.SetActive(true);
        }
        if (DayCenter.gameObject.activeSelf)
        {
            DayCenter.gameObject.SetActive(false);
        }
        if (TotalCenter.gameObject.activeSelf)
        {
            TotalCenter.gameObject.SetActive(false);
        }

        List<RankingUserData> list = null;
        switch (CurRankType)
        {
            case RankType.RankDay:
            default:
                list = HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList;
                break;
            case RankType.RankTotal:
                list = HNSingleton<PersonalInfo>.Instance.rankAllData.RankTotal.RankList;
                break;
            case RankType.RankWeek:
                list = HNSingleton<PersonalInfo>.Instance.rankAllData.RankWeek.RankList;
                break;
        }

        // Destroy is deferred to the end of the frame, so children stay in place while this loop
        // runs and GetChild(i) with a growing i reaches every old row.
        for (int i = 0; i < WeekpartentTra.childCount; i++)
        {
            Destroy(WeekpartentTra.GetChild(i).gameObject);
        }
        // An empty or missing list shows an auto-closing "no data" tip and leaves the view with no
        // rows.
        if (list == null || list.Count == 0)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "无排行榜数据");
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/RankingItem", WeekpartentTra);
            RankingItem item = go.gameObject.AddComponent<RankingItem>();
            item.RankIndex = i + 1;
            go.name = "Rank_" + item.RankIndex;

            // Reward data is read only when rankPoolAllDatas exists, and row i is paired with the
            // week config entry at the same position.
            if (HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas != null)
            {
                if (i >= HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Week.config.Count)
                {
                    item.Open(list[i], false, 0);
                }
                else
                {
                    // Uses money, which UpdatePoolUI sets before this runs, with integer division:
                    // money 500 and coefficient 3 give 1500 / 10 = 150.
                    int reward = money * HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Week.config[i].coefficient / 10;
                    item.Open(list[i], true, reward);
                }
            }
           
        }
    }

    /// <summary>
    /// Same flow as LoadWeekItem, but shows the day scroll view and takes row rewards from the day
    /// pool config.
    /// </summary>
    void LoadDayItem()
    {
        if (WeekCenter.gameObject.activeSelf)
        {
            WeekCenter.gameObject.SetActive(false);
        }
        if (!DayCenter.gameObject.activeSelf)
        {
            DayCenter.gameObject.SetActive(true);
        }
        if (TotalCenter.gameObject.activeSelf)
        {
            TotalCenter.gameObject.SetActive(false);
        }

        List<RankingUserData> list = null;
        switch (CurRankType)
        {
            case RankType.RankDay:
            default:
                list = HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList;
                break;
            case RankType.RankTotal:
                list = HNSingleton<PersonalInfo>.Instance.rankAllData.RankTotal.RankList;
                break;
            case RankType.RankWeek:
                list = HNSingleton<PersonalInfo>.Instance.rankAllData.RankWeek.RankList;
                break;
        }

        for (int i = 0; i < DaypartentTra.childCount; i++)
        {
            Destroy(DaypartentTra.GetChild(i).gameObject);
        }
        if (list == null || list.Count == 0)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "无排行榜数据");
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/RankingItem", DaypartentTra);
            RankingItem item = go.gameObject.AddComponent<RankingItem>();
            item.RankIndex = i + 1;
            go.name = "Rank_" + item.RankIndex;

            //每日獎池獎勵
            if (HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas != null)
            {
              
                // Ranks past the end of the day config show no reward, so config order has to
                // match rank order: config[0] belongs to rank 1.
                if (i >= HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Day.config.Count)
                {
                    item.Open(list[i], false, 0);
                }
                else
                {
                    // The day reward is the configured money value as stored, not scaled by the
                    // pool amount.
                    int reward = HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Day.config[i].money;
                    item.Open(list[i], true, reward);
                }
            }
        }
    }

    /// <summary>
    /// Fills the total board from RankTotal whatever CurRankType is; total rows never show a
    /// reward.
    /// </summary>
    void LoadTotalItem()
    {
        if (WeekCenter.gameObject.activeSelf)
        {
            WeekCenter.gameObject.SetActive(false);
        }
        if (DayCenter.gameObject.activeSelf)
        {
            DayCenter.gameObject.SetActive(false);
        }
        if (!TotalCenter.gameObject.activeSelf)
        {
            TotalCenter.gameObject.SetActive(true);
        }

        List<RankingUserData> list = null;
        list= HNSingleton<PersonalInfo>.Instance.rankAllData.RankTotal.RankList;

        for (int i = 0; i < TotalCenterTra.childCount; i++)
        {
            Destroy(TotalCenterTra.GetChild(i).gameObject);
        }
        if (list == null || list.Count == 0)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "无排行榜数据");
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/RankingItem", TotalCenterTra);
            RankingItem item = go.gameObject.AddComponent<RankingItem>();
            item.RankIndex = i + 1;
            go.name = "Rank_" + item.RankIndex;

            item.Open(list[i], false, 0);
        }
    }

    
    /// <summary>
    /// Fills the player's own row from the RankUser of the current board, falling back to the day
    /// board for other types; a null user returns early and leaves the previous texts on screen.
    /// </summary>
    void UpdatePlayerUI()
    {
        RankingUserData user = null;
        switch (CurRankType)
        {
            case RankType.RankDay:
                user = HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankUser;
                break;
            case RankType.RankTotal:
                user = HNSingleton<PersonalInfo>.Instance.rankAllData.RankTotal.RankUser;
                break;
            case RankType.RankWeek:
                user = HNSingleton<PersonalInfo>.Instance.rankAllData.RankWeek.RankUser;
                break;
            default:
                user = HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankUser;
                break;

        }
        if (user == null)
        {
            return;
        }
        // Index -1 means unranked. Otherwise Index is zero-based, so Index 0 to 2 are the top
        // three and get medal images.
        if (user.Index == -1)
        {
            RankTxt.text = "无排名";
            MyRankingItemImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Yellow");
            HeadImg.gameObject.SetActive(false);
        }
        else
        {
            // Top three load numbered art from Index + 1: Index 0 loads HeadImage_1 and Ranking_1.
            // Lower ranks print Index + 1 instead, so Index 7 shows "8".
            if (user.Index <= 2)
            {
                RankTxt.text = "";
                HeadImg.gameObject.SetActive(true);
                // Sets MoneyTxt from gameConfig.RankReward only when Index is within that list.
                // For the day, week and total boards handled below, this text is then overwritten
                // or its parent hidden.
                if (user.Index < HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward.Count)
                {
                    if(user.Index != -1)
                    MoneyTxt.text = HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward[user.Index].ToString() + "元";
                }
                HeadImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/HeadImage_" + (user.Index + 1));
                MyRankingItemImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Ranking_" + (user.Index + 1));
            }
            else
            {
                RankTxt.text = (user.Index + 1).ToString();
                HeadImg.gameObject.SetActive(false);
                MyRankingItemImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Yellow");
            }
        }
        // Loads the avatar in a coroutine on this component, so the panel must be active; Open
        // activates it before calling this method.
        StartCoroutine(UIToolsTip.Instance.GetImage(user.Avatar, HeadIcon));
        PointTxt.text ="分数:"+ user.Score;
        NameTxt.text = user.Name;
        // When a reward is shown, name and score move up to y 33.4 to make room for the reward
        // line below. Otherwise the reward's parent is hidden, name sits at y 5 and score at y 0.
        switch(CurRankType)
        {
            case RankType.RankTotal:
                MoneyTxt.transform.parent.gameObject.SetActive(false);
                NameTxt.transform.localPosition = new Vector3(37.2f, 5.0f, 0f);
                PointTxt.transform.localPosition = new Vector3(196f, 0f, 0f);
                RewardBtn.interactable = true;
                break;
            case RankType.RankWeek:
                // Finds the player's week config entry by id == Index + 1, because ids start at 1
                // while Index starts at 0; an unranked Index of -1 searches for id 0.
                if(HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas != null && HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Week.config.Find(t=> t.id == user.Index + 1)!=null)
                {
                    // The reward uses the raw CurrentPoolYuan, not the floored money field used by
                    // the rows. Pool 2000 and coefficient 5 give 10000 / 10 = 1000, shown as
                    // reward * 0.01, "10元".
                    int reward = HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Week.CurrentPoolYuan * HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Week.config.Find(t => t.id == user.Index + 1).coefficient / 10;
                    if (reward <= 0)
                    {
                        MoneyTxt.transform.parent.gameObject.SetActive(false);
                        NameTxt.transform.localPosition = new Vector3(37.2f, 5.0f, 0f);
                        PointTxt.transform.localPosition = new Vector3(196f, 0f, 0f);
                    }
                    else
                    {
                        MoneyTxt.text = (reward * 0.01f).ToString() + "元";
                        MoneyTxt.transform.parent.gameObject.SetActive(true);
                        PointTxt.transform.localPosition = new Vector3(196f, 33.4f, 0f);
                        NameTxt.transform.localPosition = new Vector3(37.2f, 33.4f, 0f);
                    }
                   
                }
                else
                {
                    MoneyTxt.transform.parent.gameObject.SetActive(false);
                    NameTxt.transform.localPosition = new Vector3(37.2f, 5.0f, 0f);
                    PointTxt.transform.localPosition = new Vector3(196f, 0f, 0f);
                }
                break;
            case RankType.RankDay:

                // The day reward comes straight from the config entry with id Index + 1: money 250
                // is shown as "2.5元".
                if (HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas != null && HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Day.config.Find(t => t.id == user.Index + 1) != null)
                {
                    int reward = HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Day.config.Find(t => t.id == user.Index + 1).money;
                    if (reward <= 0)
                    {
                        MoneyTxt.transform.parent.gameObject.SetActive(false);
                        NameTxt.transform.localPosition = new Vector3(37.2f, 5.0f, 0f);
                        PointTxt.transform.localPosition = new Vector3(196f, 0f, 0f);
                    }
                    else
                    {
                        MoneyTxt.text = (reward * 0.01f).ToString() + "元";
                        MoneyTxt.transform.parent.gameObject.SetActive(true);
                        PointTxt.transform.localPosition = new Vector3(196f, 33.4f, 0f);
                        NameTxt.transform.localPosition = new Vector3(37.2f, 33.4f, 0f);
                    }

                }
                else
                {
                    MoneyTxt.transform.parent.gameObject.SetActive(false);
                    NameTxt.transform.localPosition = new Vector3(37.2f, 5.0f, 0f);
                    PointTxt.transform.localPosition = new Vector3(196f, 0f, 0f);
                }
                break;
        }
        
    }

    /// <summary>
    /// These widget fields are assigned in Find and stay null until Open has run it.
    /// </summary>
    Button CloseBtn, RewardBtn;
    Text RankTxt, NameTxt, PointTxt;
    Image RankImg, HeadIcon, HeadImg, MyRankingItemImg;
    Text MoneyTxt;
    Text RankPool, PoolMoney;
    Image PoolBar;
    Text TitleText2, TitleText3;
    Button OnceBtn;

    /// <summary>
    /// Find must run after activation and before the update calls, because every update reads the
    /// widgets it resolves.
    /// </summary>
    public void Open()
    {
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        Find();
        // Resets both the current and the last board type to the day board, so a later day toggle
        // event does not rebuild a board that Open has just drawn.
        CurRankType = lastRantype = RankType.RankDay;
        UpdatePoolUI();
        LoadDayItem();
        UpdatePlayerUI();
        ShowLastRankPanel();
        // Sends a view event with no properties, then logs the current panel type.
        BuriedPointCtl.SendTackEvent("Ranking_view", new Dictionary<string, object>());
        Debug.Log(string.Format("int_{0}_R", HNSingleton<PersonalInfo>.Instance.CurPanelType));
    }

    /// <summary>
    /// Child 0 of OnceBtn acts as a badge that is shown only when a reward is pending; when one is
    /// pending, the last-ranking panel also opens at once.
    /// </summary>
    void ShowLastRankPanel()
    {
        if  (OnceBtn != null && OnceBtn.transform.GetChild(0) != null)
            OnceBtn.transform.GetChild(0).gameObject.SetActive(RankRewardIsOK());
        if (RankRewardIsOK())
        {
            LastRankPanel.Instance.Open();
        }
    }

    /// <summary>
    /// Returns true when any week or day history entry has Status 1, checking week entries first;
    /// null or empty lists count as none pending.
    /// </summary>
    private bool RankRewardIsOK()
    {
        if (HNSingleton<PersonalInfo>.Instance.historyRankAllDatas != null)
        {
            if (HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek != null && HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek.Count > 0)
            {
                for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek.Count; i++)
                {
                    if (HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[i].Status == 1)
                    {
                        return true;
                    }
                }
            }
            if (HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay != null && HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay.Count > 0)
            {
                for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay.Count; i++)
                {
                    if (HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[i].Status == 1)
                    {
                        return true;
                    }
                }
            }
          
        }
        return false;
    }

    /// <summary>
    /// curMoney is the pool amount from the data.
    /// </summary>
    int curMoney = 0;//总奖池奖励
    /// <summary>
    /// money is curMoney raised to at least minPoolMoney; it is the pool bar's denominator and the
    /// week row multiplier. curMoney 40 with floor 100 gives money 100 and a 0.4 bar, while
    /// curMoney 300 gives a full bar.
    /// </summary>
    int money = 0;
    /// <summary>
    /// Sets the header for the current board. The day and week cases show the pool bar and title
    /// text, and the total case hides them and shows TitleText3 instead.
    /// </summary>
    void UpdatePoolUI()
    {
        switch (CurRankType)
        {
            case RankType.RankDay:
                // The day case also reads the week pool amount, and uses whatever minPoolMoney
                // holds at that moment.
                if (HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas != null)
                {
                    curMoney = HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Week.CurrentPoolYuan;
                    money = curMoney > minPoolMoney ? curMoney : minPoolMoney;
                }

                if (PoolMoney != null)
                {
                    PoolMoney.text = "";
                }
                Debug.Log("当前奖池金额+"+ curMoney);
                if (PoolBar != null)
                {
                    if (!PoolBar.transform.parent.gameObject.activeSelf)
                    {
                        PoolBar.transform.parent.gameObject.SetActive(true);
                    }
                    PoolBar.fillAmount = (float)curMoney / money;
                }
                if (RankPool != null)
                {
                    if (!RankPool.gameObject.activeSelf)
                    {
                        RankPool.gameObject.SetActive(true);
                    }
                    RankPool.text = "排行榜奖励可直接提现";
                }
                if (TitleText2 != null)
                {
                    if (!TitleText2.gameObject.activeSelf)
                    {
                        TitleText2.gameObject.SetActive(true);
                    }
                    TitleText2.text = "冲击排行榜即可获得<color=red>大额现金</color>奖励！\n排名越高获得的现金也越多哦";
                }
                if (TitleText3 != null)
                {
                    if (TitleText3.gameObject.activeSelf)
                    {
                        TitleText3.gameObject.SetActive(false);
                    }
                }break;
            // The total board has no pool, so the bar, pool text and main title are hidden and the
            // alternate title is shown.
            case RankType.RankTotal:
                if (PoolBar != null)
                {
                    if (PoolBar.transform.parent.gameObject.activeSelf)
                    {
                        PoolBar.transform.parent.gameObject.SetActive(false);
                    }
                }
                if (RankPool != null)
                {
                    if (RankPool.gameObject.activeSelf)
                    {
                        RankPool.gameObject.SetActive(false);
                    }
                }
                if (TitleText2 != null)
                {
                    if (TitleText2.gameObject.activeSelf)
                    {
                        TitleText2.gameObject.SetActive(false);
                    }
                }
                if (TitleText3 != null)
                {
                    if (!TitleText3.gameObject.activeSelf)
                    {
                        TitleText3.gameObject.SetActive(true);
                    }
                }
                break;
            case RankType.RankWeek:
                // Takes value1 of the WeekRankMinMoney system constant as the new floor; if the
                // constant is absent, the previous floor stays in use.
                if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "WeekRankMinMoney") != null)
                {
                    minPoolMoney = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "WeekRankMinMoney").value1;
                }
                // If the pool data is missing, curMoney and money keep their values from the last
                // update, so the bar shows the last known amounts.
                if (HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas != null)
                {
                    curMoney = HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Week.CurrentPoolYuan;
                    money = curMoney > minPoolMoney ? curMoney : minPoolMoney;
                }

                if (PoolMoney != null)
                {
                    PoolMoney.text = "";
                }
                Debug.Log("当前奖池金额+" + curMoney);
                if (PoolBar != null)
                {
                    if (!PoolBar.transform.parent.gameObject.activeSelf)
                    {
                        PoolBar.transform.parent.gameObject.SetActive(true);
                    }
                    PoolBar.fillAmount = (float)curMoney / money;
                }
                if (RankPool != null)
                {
                    if (!RankPool.gameObject.activeSelf)
                    {
                        RankPool.gameObject.SetActive(true);
                    }
                    RankPool.text = "排行榜奖励可直接提现";
                }
                if (TitleText2 != null)
                {
                    if (!TitleText2.gameObject.activeSelf)
                    {
                        TitleText2.gameObject.SetActive(true);
                    }
                    TitleText2.text = "冲击排行榜即可获得<color=red>大额现金</color>奖励！\n排名越高获得的现金也越多哦";
                }
                if (TitleText3 != null)
                {
                    if (TitleText3.gameObject.activeSelf)
                    {
                        TitleText3.gameObject.SetActive(false);
                    }
                }
                break;
        }
    }
}
