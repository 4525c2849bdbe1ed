/*
 * Drives the main menu screen in Unity. Awake starts ad loading and calls Find, which looks up
 * child widgets by path and attaches click handlers. OnEnable refreshes the header, health and
 * small ranking each time the screen is shown. Start runs the once-per-launch daily rollover of
 * task, sign-in, prize wheel and ad data and saves it through ClientNET. All game state lives in
 * the shared PersonalInfo singleton, which this class reads, changes and mirrors into texts, fill
 * bars and red dots. Unity calls Awake, then OnEnable, then Start, so the widget references are
 * set before the refresh and init code uses them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Newtonsoft.Json;
public class UIManager : MonoBehaviour
{
    // 使用单例  
    public static UIManager Instance;
    public Transform GoldImg;
    Button InviteBtn;
    Button StartGameBtn;

    Text BagRedText;
    Image PlayerIcon;
    Text Nametxt;
    public Text LevelTxt;
    public Image ExpBar;
    Button SigninBtn;
    Button LucktWheelBtn;
    Button WithdrawRedBtn;
    Button TaskBtn;
    public Button CDPackBtn;
    public Transform CDPackReddot;
    public Transform SigninReddot;
    public Transform LucktWheelReddot;
    Transform TaskReddot;
    Transform LastRankdot;
    Button AddGroupBtn;
    Button LastRanBtn;

    public Text CDPackBtnTxt;
    /// <summary>
    /// Debounce time shared by the rank, last-rank, CD pack, invite and withdraw buttons, so a
    /// click on one also blocks the others for the next 2 time units.
    /// </summary>
    private int lastOnClickTime;
    /// <summary>
    /// Cached CD pack amount; 0 means none has been drawn yet, so reopening the pack shows the same
    /// amount until CallCDPackBack clears it.
    /// </summary>
    private int money;
    // 初始化  
    void Awake()
    {
        Instance = this;
        RewardAd.LoadRewardAdVideo();
        BannerAd.LoadBanner();
        NativeAd.LoadNative();
        // Find is guarded by isfind, so listeners are attached at most once even if it is called
        // again.
        Find();
        Debug.Log("Awake");
    }

    Text ScoreTxt;
    /// <summary>
    /// Runs on every activation, including when Open re-shows the screen after OnClickStartGameBtn
    /// hid it, so the header always reflects current PersonalInfo.
    /// </summary>
    private void OnEnable()
    {
        Debug.Log("OnEnable");
        UpdateBagRedText();
        // Marks the main screen as the current panel; each handler that opens another panel sets
        // this back to false.
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = true;
        BackgroundMusic.Instance.PlayBackgroundMusic("background");
        // 弹出公告栏
        if (!HNSingleton<PersonalInfo>.Instance.IsExamine)
        {
            BroadcastPanel.Instance.ShowBroadcast();
        }
        InitPlayerInfo();
        UpdateOnlineRedUI();
        UpdateHealthTxt();
        UpdateSmallRank();
    }
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Start");
        ADManager.Instance.ShowBanner();
        InitData();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("user_level", HNSingleton<PersonalInfo>.Instance.Level);
        BuriedPointCtl.SendTackEvent("homePage_view", parameters);
        Debug.Log("IsFirstLogin+" + HNSingleton<PersonalInfo>.Instance.IsFirstLogin.ToString());
        // On first login this switches to the second background track, leaves the main-panel state
        // and shows guide step 0; the first-login branch of OnClickStartGameBtn later closes guide
        // step 2.
        if (HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
        {
            BuriedPointCtl.SendTackEvent("install_success");
            BuriedPointCtl.SendTackEvent("load_game_finish");
            BuriedPointCtl.SendTackEvent("wechat_login");
            UpdateHealthTxt();
            BackgroundMusic.Instance.PlayBackgroundMusic("background22");
            HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
            BeginnersGuideCtl.Instance.ShowGuide(0);
        }
    }

    Button playerInfoBtn; // 玩家信息按钮
    bool isfind;
    /// <summary>
    /// Resolves widgets by fixed child paths under this transform. InviteBtn and StartGameBtn get
    /// listeners only when found, while the other lookups call into the result directly and need
    /// their path to exist.
    /// </summary>
    private void Find()
    {
        if (isfind)
        {
            return;
        }
        else
        {
            isfind = true;
        }

        GoldImg = transform.Find("UpBg/Image/RedImg");

        InviteBtn = transform.Find("InviteBtn")?.GetComponent<Button>();
        InviteBtn?.onClick.AddListener(OnClickInviteBtn);

        StartGameBtn = transform.Find("StartGameBtn")?.GetComponent<Button>();
        StartGameBtn?.onClick.AddListener(OnClickStartGameBtn);

        BagRedText = transform.Find("UpBg/Image/BagRedText").GetComponent<Text>();
        BagRedText.text = HNSingleton<PersonalInfo>.Instance.RedBagCount.ToString();

        PlayerIcon = transform.Find("UpBg/PlayerInfo/IconBg/Icon").GetComponent<Image>();
        Nametxt = transform.Find("UpBg/PlayerInfo/NameText").GetComponent<Text>();
        LevelTxt = transform.Find("UpBg/PlayerInfo/LevelText").GetComponent<Text>();
        ExpBar = transform.Find("UpBg/PlayerInfo/ExpBg/ExpBar").GetComponent<Image>();

        SigninBtn = transform.Find("SigninBtn")?.GetComponent<Button>();
        SigninBtn.onClick.AddListener(OnClickSigninBtn);

        // Each red dot is taken to be the first child of its button.
        SigninReddot = SigninBtn.transform.GetChild(0);

        LucktWheelBtn = transform.Find("LucktWheelBtn")?.GetComponent<Button>();
        LucktWheelBtn.onClick.AddListener(OnClickLucktWheelBtn);
        LucktWheelReddot = LucktWheelBtn.transform.GetChild(0);

        WithdrawRedBtn = transform.Find("UpBg/Image/WithdrawRedBtn")?.GetComponent<Button>();
        WithdrawRedBtn.onClick.AddListener(OnClickWithdrawRedBtn);

        TaskBtn = transform.Find("TaskBtn")?.GetComponent<Button>();
        TaskBtn.onClick.AddListener(OnClickTaskBtn);
        TaskReddot = TaskBtn.transform.GetChild(0);

        ScoreTxt = transform.Find("TopBack/Text").GetComponent<Text>();

        // 玩家信息
        playerInfoBtn = transform.Find("UpBg/PlayerInfo")?.GetComponent<Button>();
        playerInfoBtn.onClick.AddListener(OnClickPlayerInfo);

        CDPackBtn = transform.Find("CDPackBtn")?.GetComponent<Button>();
        CDPackBtn.onClick.AddListener(OnClickCDPackBtn);

        CDPackBtnTxt = CDPackBtn.transform.Find("Text").GetComponent<Text>();
        CDPackReddot = CDPackBtn.transform.Find("Reddot");

        HealthTxt = transform.Find("UpBg/HP/HealthTxt").GetComponent<Text>();
        HealthBtn = transform.Find("UpBg/HP/HealthBtn").GetComponent<Button>();
        RankBtn = transform.Find("RankBtn").GetComponent<Button>();
        RankBtn.onClick.AddListener(OnClickRankBtn);

        HealthBtn.onClick.AddListener(OnClickAddHealth);

        HealthTimeTxt = transform.Find("UpBg/HP/HealthTimeTxt").GetComponent<Text>();
        AddGroupBtn = transform.Find("AddGroupBtn").GetComponent<Button>();
        AddGroupBtn.onClick.AddListener(AddGroupBtnListener);

        SmallRankOpenBtn = transform.Find("SmallRank/Button").GetComponent<Button>();
        SmallRankOpenBtn.onClick.AddListener(OnClickRankBtn);

        LastRanBtn = transform.Find("SmallRankBtn").GetComponent<Button>();
        LastRanBtn.onClick.AddListener(OnClickLastRank);
        LastRankdot = LastRanBtn.transform.GetChild(0);
        // SmallRankItems is serialized, so it may already hold entries; Top1Item to Top5Item are
        // appended in order, and when the list starts empty, index i shows rank i + 1.
        if (SmallRankItems == null)
        {
            SmallRankItems = new List<Transform>();
        }

        for (int i = 1; i <= 5; i++)
        {
            Transform item = transform.Find($"SmallRank/Top{i}Item").transform;
            SmallRankItems.Add(item);
        }

        // In IsExamine mode the gold icon sprite is swapped, the reward, withdraw, invite, rank
        // and group widgets are hidden, and the player info button is made non-interactive.
        if (HNSingleton<PersonalInfo>.Instance.IsExamine)
        {
            GoldImg.GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Icon/Gold_C");
            LucktWheelBtn.gameObject.SetActive(false);
            SigninBtn.gameObject.SetActive(false);
            WithdrawRedBtn.gameObject.SetActive(false);
            TaskBtn.gameObject.SetActive(false);
            playerInfoBtn.interactable = false;
            InviteBtn.gameObject.SetActive(false);
            CDPackBtn.gameObject.SetActive(false);
            RankBtn.gameObject.SetActive(false);
            SmallRankOpenBtn.gameObject.SetActive(false);
            AddGroupBtn.gameObject.SetActive(false);
            LastRanBtn.gameObject.SetActive(false);
            transform.Find("SmallRank")?.gameObject.SetActive(false);
        }
    }

    private void OnClickLastRank()
    {
        // Example: last click stamped at 100; a click at 101 gives 1 < 2 and is ignored, while a
        // click at 102 passes and stamps 102.
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 2)
        {
            return;
        }
        else
        {
            lastOnClickTime = TimeManager.GetNowTimeInt();
        }
        // LastRankPanel opens only when the request reports success; a failure shows nothing.
        ClientNET.Instance.RequestLastRanking(CallLastRankBack);
    }

    void CallLastRankBack(RequestCallBackData data)
    {
        if (data.result)
        {
            LastRankPanel.Instance.Open();
        }
    }
    private void AddGroupBtnListener()
    {
        AddGroupPanel.Instance.Open();
    }
    [SerializeField]
    List<Transform> SmallRankItems;
    Button SmallRankOpenBtn;
    /// <summary>
    /// Fills up to five rows from rankAllData.RankDay.RankList, hides the unused rows, and hides
    /// every row when there is no daily data.
    /// </summary>
    public void UpdateSmallRank()
    {
        if (SmallRankItems != null)
        {
            if (SmallRankItems.Count > 0)
            {
                if (HNSingleton<PersonalInfo>.Instance.rankAllData != null && HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay != null && HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList.Count > 0)
                {
                    // Row count is the list length capped at 5; a list of 3 shows rows 0 to 2, and
                    // the loop below hides rows 3 and 4.
                    int rankCount = HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList.Count > 5 ? 5 : HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList.Count;

                    for (int i = 0; i < rankCount; i++)
                    {
                        if (!SmallRankItems[i].gameObject.activeSelf)
                        {
                            SmallRankItems[i].gameObject.SetActive(true);
                        }
                        Image icon = SmallRankItems[i].Find("IconBack/Icon").GetComponent<Image>();
                        Transform infoBg = SmallRankItems[i].Find("Info");
                        Transform redBg = SmallRankItems[i].Find("Red");
                        Text nameText = infoBg.Find("NameText").GetComponent<Text>();
                        Text pointText = infoBg.Find("PointText").GetComponent<Text>();
                        redBg.gameObject.SetActive(true);
                        Text moneyText = redBg.Find("MoneyText").GetComponent<Text>();

                        float prize = 0;
                        if (HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Day.config.Count > i)
                        {
                            // Config money is scaled by 0.01 before display; a config money of 250
                            // shows "2.50".
                            prize = HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas.Day.config[i].money * 0.01f;
                        }
                        moneyText.text = prize.ToString("0.00");
                        // A zero prize hides the row's red background, moves the info block to a
                        // fixed position and hides both SmallRank titles.
                        if (prize == 0)
                        {
                            redBg.gameObject.SetActive(false);
                            infoBg.localPosition = new Vector3(50, 11, 0);
                            transform.Find("SmallRank/Title").gameObject.SetActive(false);
                            transform.Find("SmallRank/Title (1)").gameObject.SetActive(false);
                        }
                        // The avatar loads in a coroutine owned by this component, so the image
                        // fills in after this method returns.
                        StartCoroutine(UIToolsTip.Instance.GetImage(HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList[i].Avatar, icon));
                        nameText.text = HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList[i].Name + "";
                        pointText.text = HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList[i].Score + "";

                    }
                    for (int i = rankCount; i < SmallRankItems.Count; i++)
                    {
                        SmallRankItems[i].gameObject.SetActive(false);
                    }
                    return;
                }
                else
                {
                    for (int i = 0; i < SmallRankItems.Count; i++)
                    {
                        SmallRankItems[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    public void UpdateBagRedText()
    {
        if (BagRedText != null)
        {
            BagRedText.text = HNSingleton<PersonalInfo>.Instance.RedBagCount.ToString();
        }
    }

    // 玩家信息
    private void OnClickPlayerInfo()
    {
        UserInfoPanel.Instance.Open();
    }
    /// <summary>
    /// Writes name, level, exp fill and avatar from PersonalInfo, then refreshes the rank red dots.
    /// </summary>
    private void InitPlayerInfo()
    {
        if (Nametxt != null)
        {
            Nametxt.text = HNSingleton<PersonalInfo>.Instance.UserName;
        }
        if (LevelTxt != null)
        {
            LevelTxt.text = "等级：" + HNSingleton<PersonalInfo>.Instance.Level.ToString();
        }

        if (ExpBar != null)
        {
            // upgradeCosts is the cost of the entry whose Level equals the player's level, or 0
            // when no entry matches.
            float upgradeCosts = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemLevelList.Find(data => data.Level == HNSingleton<PersonalInfo>.Instance.Level)?.UpgradeCosts ?? 0;
            // Example: curExp 30 with UpgradeCosts 120 gives a fill of 0.25. When the level has no
            // entry, upgradeCosts falls back to 0, and float division by 0 does not throw.
            ExpBar.fillAmount = UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.curExp) / upgradeCosts;
        }
        if (PlayerIcon != null)
        {
            StartCoroutine(UIToolsTip.Instance.GetImage(HNSingleton<PersonalInfo>.Instance.Avatar, PlayerIcon));
        }
        UpdateRankRed();
    }

    // 初始化数据
    private void InitData()
    {
        // Called only from Start. Tasks are set up first, then sign-in, prize wheel and ad
        // counters; each step persists its own data.
        InitTaskData();

        // 初始化签到数据，签到提示
        InitSignin();

        // 初始化幸运转盘
        InitPrizeWheelData();

        // 初始化广告次数
        InitAdCount();
    }

    /// <summary>
    /// Works only when at least one sign-in record exists; otherwise nothing is cleared or saved
    /// and the sign-in dot keeps its prefab state.
    /// </summary>
    private void InitSignin()
    {
        if (HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList != null && HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Count > 0)
        {

            Debug.Log("1");
            // The last list entry is taken as the latest sign-in timestamp.
            DateTime LastSigninTime = TimeManager.TimestampToTime(HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList[HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Count - 1]);
            Debug.Log("2");

            DateTime NowTime = DateTime.Now;
            // ts.Days counts whole 24-hour spans, not calendar days: a sign-in at 23:00 yesterday
            // and a launch at 08:00 today give 0, so the dot stays off.
            TimeSpan ts = NowTime.Subtract(LastSigninTime);
            Debug.Log("3");
            // Seven or more elapsed days clear the list: 7 days gives 7 + 1 = 8 > 7, while 6 days
            // gives 7 and keeps it.
            if (ts.Days + 1 > 7)
            {
                HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Clear();
            }
            Debug.Log("4");
            if (ts.Days > 0)
            {
                SigninReddot.gameObject.SetActive(true);
                Debug.Log("4_1");
                // On a first login the sign-in panel is not opened automatically, though the dot
                // is still lit.
                if (!HNSingleton<PersonalInfo>.Instance.IsFirstLogin)//初次登陆不做处理
                {
                    OnlinePanel.Instance.Open();
                }
                Debug.Log("4_2");
            }
            else
            {
                SigninReddot.gameObject.SetActive(false);
            }
            Debug.Log("5");
            // Saves the sign-in data, cleared or not, under the Singin module key.
            ClientNET.Instance.RequestSaveGameData(GameModular.Singin.ToString(), JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.singInDatas));
            Debug.Log("6");
        }
    }
    private void InitTaskData()
    {
        // TaskTime 0 marks a player who has never logged in. Any other TaskTime that differs from
        // today's day number adds one login day. Today is then recorded in TaskTime.
        if (HNSingleton<PersonalInfo>.Instance.taskData.TaskTime != 0 && HNSingleton<PersonalInfo>.Instance.taskData.TaskTime != TimeManager.GetNowTimeDayInt())
        {
            HNSingleton<PersonalInfo>.Instance.taskData.PlayerLoginDayCount++;
        }
        else if (HNSingleton<PersonalInfo>.Instance.taskData.TaskTime == 0)//第一次登陆
        {
            HNSingleton<PersonalInfo>.Instance.taskData.PlayerLoginDayCount = 1;
        }
        // TaskTime is set to today after the check, so a second launch on the same day finds them
        // equal and does not count the day again.
        HNSingleton<PersonalInfo>.Instance.taskData.TaskTime = TimeManager.GetNowTimeDayInt();

        List<List<DailyNewPlayerDayTask>> tempDailyNewPlayerDayTaskList = HNSingleton<PersonalInfo>.Instance.gameConfig.DailyNewPlayerDayTaskList;
        // Task progress is seeded from config only when empty: one inner list per config group,
        // with each entry copying Id, RewardType, TaskTarget and Day.
        if (HNSingleton<PersonalInfo>.Instance.taskData.DailyNewPlayerDayTaskSaves.Count < 1)
        {
            HNSingleton<PersonalInfo>.Instance.taskData.DailyNewPlayerDayTaskSaves = new List<List<DailyNewPlayerDayTaskSave>>();
            for (int i = 0; i < tempDailyNewPlayerDayTaskList.Count; i++)
            {
                List<DailyNewPlayerDayTaskSave> tasks = new List<DailyNewPlayerDayTaskSave>();
                for (int j = 0; j < tempDailyNewPlayerDayTaskList[i].Count; j++)
                {
                    DailyNewPlayerDayTaskSave task = new DailyNewPlayerDayTaskSave();
                    task.Id = tempDailyNewPlayerDayTaskList[i][j].Id;
                    task.RewardType = tempDailyNewPlayerDayTaskList[i][j].RewardType;
                    task.TaskTarget = tempDailyNewPlayerDayTaskList[i][j].TaskTarget;
                    // isReceive 1 is the state that UpdataTaskReddot checks for claimable tasks.
                    task.isReceive = 1;
                    task.day = tempDailyNewPlayerDayTaskList[i][j].Day;

                    tasks.Add(task);
                }
                HNSingleton<PersonalInfo>.Instance.taskData.DailyNewPlayerDayTaskSaves.Add(tasks);
            }
        }


        // The whole taskData, including the login count and TaskTime, is saved under the Task
        // module key.
        ClientNET.Instance.RequestSaveGameData(GameModular.Task.ToString(), JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.taskData));


        UpdataTaskReddot();
    }
    private void InitPrizeWheelData()
    {
        // When the last offline day differs from today's day number, the wheel count is stored
        // again as 10 through UIToolsTip.SetString.
        if (HNSingleton<PersonalInfo>.Instance.LastOfflineTime != TimeManager.GetNowTimeDayInt())//不是同一天登陆则次数变多
        {
            UIToolsTip.SetString(10, out HNSingleton<PersonalInfo>.Instance.PrizeWheelCount);

        }

        //初始化抽卡时间
        if (HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas != null && HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Count > 0)
        {
            // When the last offline day is more than 14 days back, the prize wheel saves are
            // dropped. Otherwise they are dropped at the first launch of a day whose whole days
            // since FirstLoginTime are a multiple of 14: day 0, 14, 28 and so on.
            if ((TimeManager.GetNowTimeDayInt() - HNSingleton<PersonalInfo>.Instance.LastOfflineTime) > 14)
            {
                HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Clear();
                HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas = null;
            }
            else
            {
                DateTime FirstLoginTime = TimeManager.TimestampToTime(HNSingleton<PersonalInfo>.Instance.FirstLoginTime);
                DateTime NowTime = System.DateTime.Now;
                TimeSpan ts = NowTime.Subtract(FirstLoginTime); //计算两天日期之差。

                if (ts.Days % 14 == 0 && HNSingleton<PersonalInfo>.Instance.LastOfflineTime != TimeManager.GetNowTimeDayInt())
                {
                    HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Clear();
                    HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas = null;

                }
            }
        }

        // Rebuilds saves for wheel ids 2, 3, 6 and 7 with CurCount 0 whenever they were cleared or
        // never existed. Config must hold an entry for each id, since num is read directly from
        // the Find result.
        if (HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas == null || HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Count < 1)
        {
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas = new List<PrizeWheelSaveData>();
            PrizeWheelSaveData wheelSave2 = new PrizeWheelSaveData();
            wheelSave2.id = 2;
            wheelSave2.CurCount = 0;
            wheelSave2.MaxCount = HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == wheelSave2.id).num;
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Add(wheelSave2);

            PrizeWheelSaveData wheelSave3 = new PrizeWheelSaveData();
            wheelSave3.id = 3;
            wheelSave3.CurCount = 0;
            wheelSave3.MaxCount = HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == wheelSave3.id).num;
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Add(wheelSave3);

            PrizeWheelSaveData wheelSave6 = new PrizeWheelSaveData();
            wheelSave6.id = 6;
            wheelSave6.CurCount = 0;
            wheelSave6.MaxCount = HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == wheelSave6.id).num;
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Add(wheelSave6);

            PrizeWheelSaveData wheelSave7 = new PrizeWheelSaveData();
            wheelSave7.id = 7;
            wheelSave7.CurCount = 0;
            wheelSave7.MaxCount = HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == wheelSave7.id).num;
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Add(wheelSave7);
        }


        // The wheel red dot is on exactly when the stored wheel count is above 0.
        if (UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.PrizeWheelCount) > 0)
        {
            LucktWheelReddot.gameObject.SetActive(true);
        }
        else
        {
            LucktWheelReddot.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// On a new day the five ad counters are zeroed, including the HealthADCeiling counter used by
    /// OnClickAddHealth. Today's day number is then saved under the LoginTime key.
    /// </summary>
    private void InitAdCount()
    {
        if (HNSingleton<PersonalInfo>.Instance.LastOfflineTime != TimeManager.GetNowTimeDayInt())
        {
            HNSingleton<PersonalInfo>.Instance.ShowRewardCount = 0;
            HNSingleton<PersonalInfo>.Instance.ShowIntersitialCount = 0;
            HNSingleton<PersonalInfo>.Instance.ShowFullAdCount = 0;
            HNSingleton<PersonalInfo>.Instance.ShowNativeCount = 0;
            HNSingleton<PersonalInfo>.Instance.HealthADCeiling = 0;
        }
        ClientNET.Instance.RequestSaveGameData(GameModular.LoginTime.ToString(), TimeManager.GetNowTimeDayInt().ToString());
    }
    /// <summary>
    /// Scans each day group for tasks with isReceive 1 and lights the task dot at the first one
    /// whose target is met, returning at once; otherwise it turns the dot off. RewardType 1
    /// compares Level, 2 ADCount, 3 LuckPrizeWheelCount and 4 RedBagCount; other types are never
    /// counted.
    /// </summary>
    public void UpdataTaskReddot()
    {
        for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.taskData.DailyNewPlayerDayTaskSaves.Count; i++)
        {
            List<DailyNewPlayerDayTaskSave> dailyNewPlayerDayTasks = HNSingleton<PersonalInfo>.Instance.taskData.DailyNewPlayerDayTaskSaves[i].FindAll(t => t.isReceive == 1);
            for (int j = 0; j < dailyNewPlayerDayTasks.Count; j++)
            {
                switch (dailyNewPlayerDayTasks[j].RewardType)
                {
                    case 1:
                        // Reaching the target is enough, as in TaskPanel: a target of 5 lights the
                        // dot at level 5. The same rule applies to the other three reward types.
                        if (dailyNewPlayerDayTasks[j].TaskTarget <= HNSingleton<PersonalInfo>.Instance.Level)
                        {
                            TaskReddot.gameObject.SetActive(true);
                            return;
                        }
                        break;
                    case 2:
                        if (dailyNewPlayerDayTasks[j].TaskTarget <= HNSingleton<PersonalInfo>.Instance.ADCount)
                        {
                            TaskReddot.gameObject.SetActive(true);
                            return;
                        }
                        break;
                    case 3:
                        if (dailyNewPlayerDayTasks[j].TaskTarget <= UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.LuckPrizeWheelCount))
                        {
                            TaskReddot.gameObject.SetActive(true);
                            return;
                        }
                        break;
                    case 4:
                        if (dailyNewPlayerDayTasks[j].TaskTarget <= HNSingleton<PersonalInfo>.Instance.RedBagCount)
                        {
                            TaskReddot.gameObject.SetActive(true);
                            return;
                        }
                        break;
                }
            }
        }
        TaskReddot.gameObject.SetActive(false);
    }

    /// <summary>
    /// The rank button's first child and the last-rank dot show the same result; RankRewardIsOK
    /// runs once for each.
    /// </summary>
    public void UpdateRankRed()
    {
        RankBtn.transform.GetChild(0).gameObject.SetActive(RankRewardIsOK());
        LastRankdot.gameObject.SetActive(RankRewardIsOK());
    }
    /// <summary>
    /// True when any weekly or daily history rank entry has Status 1; weekly entries are checked
    /// first, and missing history gives false.
    /// </summary>
    bool RankRewardIsOK() {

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



    private Text HealthTxt;
    private Button HealthBtn;
    private Button RankBtn;
    private Text HealthTimeTxt;
    /// <summary>
    /// Only writes the health number; the countdown text is handled by UpdateHealthTimeTxt.
    /// </summary>
    public void UpdateHealthTxt()
    {
        if (HealthTxt != null)
        {
            HealthTxt.text = HNSingleton<PersonalInfo>.Instance.CurHealth.ToString();
        }
    }
    /// <summary>
    /// Two guards come before GetHealthPanel opens. The first uses a strict greater-than, so with a
    /// config value of 3 a counter of 3 still passes and 4 is blocked. The second refuses when
    /// CurHealth equals HealthCeiling. Both constants must exist in SystemConstantList, since
    /// value1 is read from the Find result directly.
    /// </summary>
    private void OnClickAddHealth()
    {
        if (HNSingleton<PersonalInfo>.Instance.HealthADCeiling > HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "HealthADCeiling").value1)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "今日次数已用完");
            return;
        }

        int HealthCeiling = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(data => data.constant == "HealthCeiling").value1;
        if (HNSingleton<PersonalInfo>.Instance.CurHealth == HealthCeiling)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "体力已满，无法补充");
            return;
        }
        GetHealthPanel.Instance.Open();
    }
    private void UpdateOnlineRedUI()
    {
        // Skipped when no OnlineRedControl instance exists yet.
        if (OnlineRedControl.Instance != null)
        {
            OnlineRedControl.Instance.UpdataUI();
        }
    }

    #region 数据刷新回调

    // 打开签到界面
    private void OnClickSigninBtn()
    {
        // IsMainPanel is cleared before and after opening the panel; a sign_view event with source
        // Main is sent.
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        OnlinePanel.Instance.Open();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("sign_source", "Main");
        BuriedPointCtl.SendTackEvent("sign_view", parameters);
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
    }
    //红包按钮
    private void OnClickCDPackBtn()
    {
        // Shares the lastOnClickTime debounce with the other network-backed buttons.
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 2)
        {
            return;
        }
        else
        {
            lastOnClickTime = TimeManager.GetNowTimeInt();
        }

        int max = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "CDpackCount").value2;
        int min = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "CDpackCeiling").value1;
        if (money == 0)
        {
            // UnityEngine.Random.Range with ints excludes the upper bound: with min 100 and max
            // 200 the amount is 100 to 199. min comes from CDpackCeiling value1 and max from
            // CDpackCount value2.
            money = UnityEngine.Random.Range(min, max);
        }
        // rewardType is set before the red pack panel opens, and CallCDPackBack is passed as its
        // callback.
        HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.MainOnlinePack;
        RedPackOkPanel.Instance.SetInfo("限时红包", money, null, CallCDPackBack);
    }
    /// <summary>
    /// Counts the claimed pack and resets money to 0 so the next open draws a new amount, then asks
    /// OnlineRedControl to refresh its data.
    /// </summary>
    private void CallCDPackBack()
    {
        HNSingleton<PersonalInfo>.Instance.cDPackDatas.RedPackCount++;
        money = 0;
        OnlineRedControl.Instance.UpdateOnlineData();
    }
    // 打开任务界面
    private void OnClickTaskBtn()
    {
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        TaskPanel.Instance.Open();
    }
    private void OnClickInviteBtn()
    {
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 2)
        {
            return;
        }
        else
        {
            lastOnClickTime = TimeManager.GetNowTimeInt();
        }
        // RecruitPanel opens only from the callback, after the energy task list request succeeds;
        // a failure shows an auto-closing dialog.
        ClientNET.Instance.RequestEnergyTaskList(CallEnergyTaskListBack);

    }
    private void CallEnergyTaskListBack(RequestCallBackData backData)
    {
        if (backData.result)
        {
            HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
            RecruitPanel.Instance.Open();
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "界面打开失败！");
        }
    }
    private void OnClickRankBtn() {
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 2)
        {
            return;
        }
        else
        {
            lastOnClickTime = TimeManager.GetNowTimeInt();
        }

        // On success the ranking panel opens and the small ranking strip on this screen is redrawn
        // from rankAllData.
        ClientNET.Instance.RequestUserRankingList(callBackData => {
            if (callBackData.result)
            {
                HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
                RankingPanel_New.Instance.Open();
                UpdateSmallRank();
            }
            else
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "暂无排行榜数据");
            }
        });

    }
    // 转盘
    private void OnClickLucktWheelBtn()
    {
        // Opens the prize wheel without a network request.
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        PrizeWheelPanel.Instance.Open();
    }
    // 提现界面
    public void OnClickWithdrawRedBtn()
    {
        // Public, so the withdraw flow can also be started from outside; it still goes through the
        // shared debounce.
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 2)
        {
            return;
        }
        else
        {
            lastOnClickTime = TimeManager.GetNowTimeInt();
        }

        // RealizationPanel opens only after the withdrawal amount list request succeeds.
        ClientNET.Instance.GetWithdrawalAmountList(callBackData =>
        {
            if (callBackData.result)
            {
                HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
                RealizationPanel.Instance.Open();
            }
            else
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "界面打开失败！");
            }
        });
    }

    public void OnClickStartGameBtn()
    {
        // On first login no health is spent and the guided GamePlay_Dark opens with guide step 2
        // closed. Otherwise UseHealth must return true, or the method returns and the menu stays
        // as it is.
        if (HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
        {
            BeginnersGuideCtl.Instance.CloseGuide(2);
            GamePlay_Dark.Instance.Open();
            HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        }
        else
        {
            if (!HealthController.Instance.UseHealth())
            {
                return;
            }
            UpdateHealthTxt();
            LoadGamePlay();
        }
        BackgroundMusic.Instance.PlayBackgroundMusic("background22");
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        // Hiding the menu means the next Open call re-runs OnEnable and refreshes all header data.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loads the GamePlay prefab under the GameController canvas, stretches it to fill the parent
    /// by zeroing both offsets, and adds the GamePlay component.
    /// </summary>
    public void LoadGamePlay()
    {

        GameObject gamePlay = HNSingleton<ResourceLoader>.Instance.Load("UIScreens/GamePlay", GameController.instance?.UICanvas.transform);
        gamePlay.transform.localScale = Vector3.one;
        gamePlay.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        gamePlay.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        // As the first sibling it renders behind the other UI under the same parent.
        gamePlay.transform.SetAsFirstSibling();
        gamePlay.AddComponent<GamePlay>();
    }


    #endregion


    public void Open()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Negative times are clamped to 0. The countdown is cleared only when the time is 0 and health
    /// equals HealthCeiling, which defaults to 10 when config has no entry. Time 0 with health
    /// below the ceiling still shows a formatted zero.
    /// </summary>
    public void UpdateHealthTimeTxt(int time)
    {
        if (time < 0)
        {
            time = 0;
        }

        if (HealthTimeTxt != null)
        {
            int HealthCeiling = 10;
            if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(data => data.constant == "HealthCeiling") != null)
            {
                HealthCeiling = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(data => data.constant == "HealthCeiling").value1;

            }

            if (time == 0 && HNSingleton<PersonalInfo>.Instance.CurHealth == HealthCeiling)
            {
                HealthTimeTxt.text = "";
            }
            else
            {
                HealthTimeTxt.text = TimeManager.ConversionDisplayTime(time);
            }
        }
    }

}
