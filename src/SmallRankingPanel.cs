/*
 * Shows the latest day or week leaderboard from PersonalInfo's history data, with one RankingItem
 * row per listed player and a separate row for the current user, and handles claiming the listed
 * cash reward. The panel is built lazily by Instance. Open then wires the controls once through
 * Find and fills the list and the user row, and the tab toggles refill both for the chosen period.
 * A reward claim runs as a chain of callbacks: GetRankPayment returns an order id,
 * RequestWXOrderInquiry checks it, and the result is shown and followed by RequestLastRanking.
 * curRankType is the state that all of these steps read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/*
排行榜页面
 */
public enum RankType
{
	RankDay,//日排行榜
	RankWeek,//周排行榜
	RankMonth,//月排行榜
	RankTotal//总排行榜
}
public class SmallRankingPanel : MonoBehaviour
{
    static SmallRankingPanel instance;
    /// <summary>
    /// Builds the panel on first access. It loads the prefab under the UI canvas and zeroes both
    /// offsets so a stretched rect fills its parent. It adds this component at runtime, then hides
    /// the panel and makes it the first sibling so it draws behind other UI until Open.
    /// </summary>
    public static SmallRankingPanel Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject tempObj = HNSingleton<ResourceLoader>.Instance.Load("UI/SmallRankingPanel", GameController.instance?.UICanvas.transform);
                tempObj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                tempObj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = tempObj.AddComponent<SmallRankingPanel>();
                tempObj.gameObject.SetActive(false);
                tempObj.transform.SetAsFirstSibling();
            }
            return instance;
        }
    }
    /// <summary>
    /// The selected tab. MonthToggle can set RankMonth, but the list and the user row fall back to
    /// day data for it, and the reward switch ignores it.
    /// </summary>
    RankType curRankType = RankType.RankDay;
    /// <summary>
    /// The tab that was last loaded. The toggle handlers reload only when the new tab differs, so
    /// ticking the tab already shown does nothing. Both fields start at RankDay, which matches what
    /// the first Open loads.
    /// </summary>
    RankType lastRantype = RankType.RankDay;
    /// <summary>
    /// Lets Find run only once, so listeners are not added again on every Open.
    /// </summary>
    bool isFind = false;
    /// <summary>
    /// Content of the scroll view. Its children are the RankingItem rows, and LoadRankItem compares
    /// its childCount with the list length to decide how many rows to add or destroy.
    /// </summary>
    Transform partentTra;
    
    Button CloseBtn;
    /// <summary>
    /// 日按钮
    /// </summary>
    Toggle DayToggle;
    /// <summary>
    /// 周按钮
    /// </summary>
    Toggle WeekToggle;
    /// <summary>
    /// 月按钮
    /// </summary>
    Toggle MonthToggle;
    /// <summary>
    /// 明细页面按钮
    /// </summary>
    Button MingXiBtn;
    /// <summary>
    /// 记录每次刷新时的item
    /// </summary>
    List<RankingItem> rankingItems;
    /// <summary>
    /// 当前用户的排行
    /// </summary>
    Text RankTxt;
    /// <summary>
    /// 当前用户的名字
    /// </summary>
    Text NameTxt;
    /// <summary>
    /// 分数
    /// </summary>
    Text PointTxt;
    /// <summary>
    /// 金额
    /// </summary>
    Text RedTxt;
    /// <summary>
    /// 当前用户的排名图片
    /// </summary>
    Image RankImg;
    /// <summary>
    /// 当前用户的头像
    /// </summary>
    Image HeadIcon;
    /// <summary>
    /// 当前用户的头像背景
    /// </summary>
    Image HeadImg;
    /// <summary>
    /// Throttle timestamp for the detail-record button. The reward button uses the separate
    /// lastRewardClickTime field, so the two limits do not affect each other.
    /// </summary>
    public int LastOnClickTime { get; private set; }
    /// <summary>
    /// Throttle stamp for the reward button. Starting at 0 lets the first click through.
    /// </summary>
    int lastRewardClickTime = 0;
    Button RewardBtn;
    Image MyRankingItemImg;
    /// <summary>
    /// Order id returned by GetRankPayment and passed on to the order inquiry.
    /// </summary>
    string orderID = "";

    /// <summary>
    /// Caches the UI by fixed paths under the prefab and attaches every button and toggle listener.
    /// If a child is renamed, its transform.Find returns null and the GetComponent call after it
    /// throws. Open calls this before anything reads these fields.
    /// </summary>
    private void Find()
    {
        if (isFind) return;
        isFind = true;
        partentTra = transform.Find("Bg/Center/Viewport/Content");
        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
        DayToggle= transform.Find("Bg/Group/DayToggle").GetComponent<Toggle>();
        WeekToggle = transform.Find("Bg/Group/WeekToggle").GetComponent<Toggle>();
        MonthToggle = transform.Find("Bg/Group/MonthToggle").GetComponent<Toggle>();
        DayToggle.onValueChanged.AddListener(DayToggleListenet);
        WeekToggle.onValueChanged.AddListener(WeekToggleListenet);
        MonthToggle.onValueChanged.AddListener(MonthToggleListenet);
        RankTxt = transform.Find("Bg/MyRankingItem/RankTxt").GetComponent<Text>();
        NameTxt= transform.Find("Bg/MyRankingItem/NameTxt").GetComponent<Text>();
        PointTxt= transform.Find("Bg/MyRankingItem/PointTxt").GetComponent<Text>();
        RedTxt= transform.Find("Bg/MyRankingItem/RewardTxt/MoneyTxt").GetComponent<Text>();
        RankImg= transform.Find("Bg/MyRankingItem/RankImg").GetComponent<Image>();
        HeadIcon= transform.Find("Bg/MyRankingItem/HeadMask/HeadIcon").GetComponent<Image>();
        HeadImg= transform.Find("Bg/MyRankingItem/HeadImg").GetComponent<Image>();
        RewardBtn= transform.Find("Bg/RewardBtn").GetComponent<Button>();
        RewardBtn.onClick.AddListener(OnClickRewardBtn);
        MingXiBtn = transform.Find("Bg/MingXiBtn").GetComponent<Button>();
        MingXiBtn.onClick.AddListener(OnClickMingXiBtn);
        MyRankingItemImg = transform.Find("Bg/MyRankingItem").GetComponent<Image>();
    }

    /// <summary>
    /// 点击明细按钮
    /// </summary>
    private void OnClickMingXiBtn()
    {
        // A click within 1 of the last accepted one, as counted by TimeManager.GetNowTimeInt, is
        // dropped with no message. With a stamp of 100, a click at 100 is ignored and one at 101
        // goes through.
        if(TimeManager.GetNowTimeInt()- LastOnClickTime < 1)
        {
            return;
        }
        LastOnClickTime = TimeManager.GetNowTimeInt();
        ClientNET.Instance.RequestWithDrawRecord(RequestWithDrawRecordBack);
    }

    /// <summary>
    /// Handles the detail-record reply. A failed request and a successful one with a null param
    /// both show the same no-records tip. Only a non-null param opens WithDrawRecordWin.
    /// </summary>
    private void RequestWithDrawRecordBack(RequestCallBackData data)
    {
        if (data.result)
        {
            if (data.param == null)
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "暂无提现记录！");
                return;
            }
            else
            {
                WithDrawRecordWin.Instance.OnInit(data.param);
            }
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "暂无提现记录！");
            return;
        }
    }

    /// <summary>
    /// 切换到日排行榜
    /// </summary>
    private void DayToggleListenet(bool isOn)
    {
        // Calls with isOn false are ignored, so only the toggle being switched on changes the tab.
        if (isOn)
        {
            curRankType = RankType.RankDay;
            // Reloads only on a real change of tab. The list is refilled before the user row, and
            // both read curRankType.
            if (lastRantype != curRankType)
            {
                lastRantype = curRankType;
                Debug.Log("MonthToggleListenet");
                LoadRankItem();
                UpdatePlayerUI();
            }
        }
    }
    /// <summary>
    /// 切换到周排行榜
    /// </summary>
    private void WeekToggleListenet(bool isOn)
    {
        if (isOn)
        {
            curRankType = RankType.RankWeek;
            if (lastRantype!= curRankType)
            {
                 lastRantype = curRankType;
                 Debug.Log("WeekToggleListenet");
                LoadRankItem();
                UpdatePlayerUI();
            }
        }   
    }
    /// <summary>
    /// 切换到月排行榜
    /// </summary>
    private void MonthToggleListenet(bool isOn)
    {
        if (isOn)
        {
            // Month has its own tab value, but LoadRankItem and UpdatePlayerUI take their default
            // branch and show day data for it.
            curRankType = RankType.RankMonth;
            if (lastRantype != curRankType)
            {
                lastRantype = curRankType;
                Debug.Log("MonthToggleListenet");
                LoadRankItem();
                UpdatePlayerUI();
            }
        }
       
    }
    /// <summary>
    /// 点击领奖按钮
    /// </summary>
    private void OnClickRewardBtn()
    {
        // Same pattern as the detail button, but with a window of 5 and a visible tip. The stamp
        // is updated before the claim is checked, so a claim that is then refused still starts the
        // window.
        if (TimeManager.GetNowTimeInt() - lastRewardClickTime < 5)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "点击过于频繁！");
            return;
        }
        lastRewardClickTime = TimeManager.GetNowTimeInt();
        // Each case reads element 0 of that period's history and looks up the user's own entry in
        // its RankList by RankUser.UserId. Only a user whose entry is in the list can claim.
        // RankMonth and RankTotal reach default and do nothing.
        switch (curRankType)
        {
            case RankType.RankWeek:
                var RankLastWeek = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[0];
                if (RankLastWeek.RankList.Find(g => g.UserId == RankLastWeek.RankUser.UserId) != null)
                {
                    // Without a Unionid the claim is put off. WXAuthorizeClose is subscribed and
                    // the bind dialog is offered, and that handler sends the payment request
                    // later.
                    if (string.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.Unionid))
                    {
                        UIToolsTip.Instance.WXAuthorizeClose += WXAuthorizeClose;
                         UIToolsTip.Instance.OpenDialog(DialogType.OKCancel, "玩家提现和云存档需要绑定微信，是否进行绑定", UIToolsTip.Instance.WXAuthorize, "绑定微信");
                        return;
                    }
                    var data = RankLastWeek.RankList.Find(g => g.UserId == RankLastWeek.RankUser.UserId);
                    // Sends the entry's mID and money with the period key "week". The reply goes
                    // to CallGetRankPaymentBack.
                    ClientNET.Instance.GetRankPayment(data.mID, data.money, "week", CallGetRankPaymentBack);
                    BuriedPointCtl.SendTackEvent("Ranking_Get", new Dictionary<string, object>());
                }
                else
                {
                    UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "您没有达到奖励名次!");
                }
                break;
            case RankType.RankDay:
                var RankLastDay = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0];
                if (RankLastDay.RankList.Find(g => g.UserId == RankLastDay.RankUser.UserId) != null)
                {
                    if (string.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.Unionid))
                    {
                        UIToolsTip.Instance.WXAuthorizeClose += WXAuthorizeClose;
                         UIToolsTip.Instance.OpenDialog(DialogType.OKCancel, "玩家提现和云存档需要绑定微信，是否进行绑定", UIToolsTip.Instance.WXAuthorize, "绑定微信");
                        return;
                    }
                    var data = RankLastDay.RankList.Find(g => g.UserId == RankLastDay.RankUser.UserId);
                    // Mirrors the week branch but uses the day history and the key "day".
                    ClientNET.Instance.GetRankPayment(data.mID, data.money, "day", CallGetRankPaymentBack);
                    BuriedPointCtl.SendTackEvent("Ranking_Get", new Dictionary<string, object>());
                }
                else
                {
                    UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "您没有达到奖励名次!");
                }
                break;
            default:
                break;
        }
        
    }

    /// <summary>
    /// Runs when the WeChat authorization flow raises WXAuthorizeClose. It unsubscribes first so
    /// that each subscription fires once. It then repeats the claim for the current tab, looking
    /// the entry up again but without the list check or the tracking event.
    /// </summary>
    private void WXAuthorizeClose()
    {
        UIToolsTip.Instance.WXAuthorizeClose -= WXAuthorizeClose;
        switch (curRankType)
        {
            case RankType.RankWeek:
                var RankLastWeek = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[0];
                var weekData = RankLastWeek.RankList.Find(g => g.UserId == RankLastWeek.RankUser.UserId);
                ClientNET.Instance.GetRankPayment(weekData.mID, weekData.money, "week", CallGetRankPaymentBack);
                break;
            case RankType.RankDay:
                var RankLastDay = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0];
                var dayData = RankLastDay.RankList.Find(g => g.UserId == RankLastDay.RankUser.UserId);
                ClientNET.Instance.GetRankPayment(dayData.mID, dayData.money, "day", CallGetRankPaymentBack);
                break;
        }

    }

    /// <summary>
    /// On success, param holds the order id, which is stored in orderID and checked with
    /// RequestWXOrderInquiry. On failure the server message is shown.
    /// </summary>
    void CallGetRankPaymentBack(RequestCallBackData data)
    {
        if (data.result)
        {
            orderID = data.param.ToString();
            ClientNET.Instance.RequestWXOrderInquiry(orderID,CallWXOrderInquiryBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, data.msg);
        }
    }
    /// <summary>
    /// Counter advanced by each run of OrderInquiry.
    /// </summary>
    int index = 0;
    /// <summary>
    /// Each run increments index. From the tenth run on, it shows the stored payment message, then
    /// waits 0.3 seconds before finishing.
    /// </summary>
    IEnumerator OrderInquiry()
    {
        index++;
        if (index >= 10)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.message);
            yield return null;
        }
        yield return new WaitForSeconds(0.3f);
    }
    /// <summary>
    /// Reads the outcome from PersonalInfo.WXOrdinaryPaymentDatas rather than from the callback
    /// data. payStatus 3 shows the under-review notice and refreshes the ranking without a tracking
    /// event. payStatus 1 logs withdraw_view with Yes and any other status logs it with No. After
    /// either, the stored message is shown and the ranking refreshed.
    /// </summary>
    void CallWXOrderInquiryBack(RequestCallBackData requestCallBackData)
    {
        if (requestCallBackData.result)
        {
            if (HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.payStatus == 3)
            {
                UIToolsTip.Instance.OpenDialog(DialogType.OK, "奖励正在审核中，会在1~2个工作日内发放给您！");
                ClientNET.Instance.RequestLastRanking(null);
                return;
            }
            if(HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.payStatus == 1)
            {
                Dictionary<string, object> eventPara = new Dictionary<string, object>();
                eventPara.Add("isWithdrawSuccess", "Yes");
                BuriedPointCtl.SendTackEvent("withdraw_view", eventPara);
            }
            else
            {
                Dictionary<string, object> eventPara = new Dictionary<string, object>();
                eventPara.Add("isWithdrawSuccess", "No");
                BuriedPointCtl.SendTackEvent("withdraw_view", eventPara);
            }
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.message);
            ClientNET.Instance.RequestLastRanking(null);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg);
        }
    }
    /// <summary>
    /// Shows the panel above its siblings. Find must run before LoadRankItem and UpdatePlayerUI,
    /// because both use the cached references. The tab kept from the last open is the one reloaded.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        this.transform.SetAsLastSibling();
        Find();
        LoadRankItem();
        UpdatePlayerUI();
    }

    /// <summary>
    /// 加载排行榜的item
    /// </summary>
    private void LoadRankItem()
    {
        // Takes the list from element 0 of the chosen period's history. RankMonth and RankTotal
        // fall to default and use the day list.
        List<HistoryRankPlayerData> rankingUserDatas = null;
        switch (curRankType)
        {
            case RankType.RankWeek:
                rankingUserDatas = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[0].RankList;
                break;
            case RankType.RankDay:
                rankingUserDatas = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0].RankList;
                break;
            default:
                rankingUserDatas = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0].RankList;
                break;
        }

        // With no data, every row is destroyed and the cache is cleared. Destroy takes effect at
        // the end of the frame, so childCount still counts those rows until then.
        if (rankingUserDatas == null || rankingUserDatas.Count == 0)
        {
            for (int i = 0; i < partentTra.childCount; i++)
            {
                Destroy(partentTra.GetChild(i).gameObject);
            }
            rankingItems?.Clear();
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "无排行榜数据");
            return;
        }

        //动态的控制item数量
        if (rankingUserDatas.Count > partentTra.childCount)
        {
            // Rows are reused, and only the difference between the row count and the list length
            // is created or destroyed. With 3 rows and 5 entries, Rank_4 and Rank_5 are created.
            for (int i = partentTra.childCount; i < rankingUserDatas.Count; i++)
            {
                GameObject item = HNSingleton<ResourceLoader>.Instance.Load("UI/RankingItem", partentTra);
                RankingItem itemScript = item.gameObject.AddComponent<RankingItem>();
                // RankIndex is 1-based: i = 3 gives RankIndex 4 and the name Rank_4.
                itemScript.RankIndex = i + 1;
                item.name = "Rank_" + itemScript.RankIndex;
                // The cache list is created when the first row is added.
                if (rankingItems == null)
                {
                    rankingItems = new List<RankingItem>();
                }
                rankingItems.Add(itemScript);
            }
        }
        else
        {
            // Trims from the last child backwards and finds the matching cache entry by the UserId
            // of the row being destroyed. With 5 rows and 3 entries, children 4 and 3 go. Equal
            // counts skip this loop.
            for (int i = partentTra.childCount; i > rankingUserDatas.Count; i--)
            {
                RankingItem rankingItem = partentTra.GetChild(i - 1).GetComponent<RankingItem>();
                rankingItems.Remove(rankingItems.Find(t => t.UserId == rankingItem.UserId));
                Destroy(partentTra.GetChild(i - 1).gameObject);
            }
        }

        // Fills each cached row from the entry at the same position, so rankingItems must line up
        // with the child rows and the list. Score is passed as text, and money is passed
        // separately.
        for (int i = 0; i < rankingItems.Count; i++)
        {
            RankingUserData data = new RankingUserData();
            data.Avatar = rankingUserDatas[i].Avatar;
            data.Index = rankingUserDatas[i].Index;
            data.Name = rankingUserDatas[i].Name;
            data.Score = rankingUserDatas[i].Score.ToString();
            data.UserId = rankingUserDatas[i].UserId;
            rankingItems[i].Open(data, true, rankingUserDatas[i].money);
        }
    }


    /// <summary>
    /// 更新玩家信息
    /// </summary>
    private void UpdatePlayerUI()
    {
        // Picks the period the same way as LoadRankItem: RankUser of element 0, with day data as
        // the default.
        HistoryRankUserData userData = null;
        switch (curRankType)
        {
            case RankType.RankWeek:
                userData = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[0].RankUser;
                break;
            case RankType.RankDay:
                userData = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0].RankUser;
                break;
            default:
                userData = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0].RankUser;
                break;
        }

        // With no user record, the row keeps whatever it showed before.
        if (userData == null)
        {
            return;
        }
        // Index is 0-based, with -1 meaning unranked. Indices 0 to 2 get medal art instead of
        // text, so Index 0 loads HeadImage_1 and Ranking_1. From 3 up the text shows Index + 1, so
        // Index 5 reads 6.
        if (userData.Index == -1)
        {
            RankTxt.text = "无排名";
            HeadImg.gameObject.SetActive(false);
            MyRankingItemImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Yellow");
        }
        else if(userData.Index <= 2)
        {
            RankTxt.text = "";
            HeadImg.gameObject.SetActive(true);
            HeadImg.sprite= HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/HeadImage_" + (userData.Index+1));
            MyRankingItemImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Ranking_" + (userData.Index + 1));
        }
        else
        {
            RankTxt.text = (userData.Index + 1).ToString();
            HeadImg.gameObject.SetActive(false);
            MyRankingItemImg.sprite= HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Yellow");

        }
        // The avatar loads in a coroutine on this panel, so hiding the panel stops a download
        // still in progress.
        StartCoroutine(UIToolsTip.Instance.GetImage(userData.Avatar, HeadIcon));
        PointTxt.text="分数:" + userData.Score.ToString();
        NameTxt.text = userData.Name;
        // The reward line appears only when the user's own list entry exists and has non-zero
        // money. Money is divided by 100 for display, so 150 shows as 1.5元. Name and score move up
        // to y 28 to make room for it, and go back to y 0 when it is hidden.
        switch (curRankType)
        {
            case RankType.RankWeek:
                var RankLastWeek = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[0];
                if (RankLastWeek.RankList.Find(g => g.UserId == RankLastWeek.RankUser.UserId) != null && RankLastWeek.RankList.Find(g => g.UserId == RankLastWeek.RankUser.UserId).money!=0)
                {
                    RedTxt.transform.parent.gameObject.SetActive(true);
                    NameTxt.transform.localPosition = new Vector3(40f,28,0);
                    RedTxt.text = (RankLastWeek.RankList.Find(g => g.UserId == RankLastWeek.RankUser.UserId).money* 0.01f) + "元";
                    PointTxt.transform.localPosition = new Vector3(196 ,28,0);
                }
                else
                {
                    RedTxt.transform.parent.gameObject.SetActive(false);
                    NameTxt.transform.localPosition = new Vector3(55.9f, 0, 0);
                    PointTxt.transform.localPosition = new Vector3(196, 0, 0);
                }
                break;
            case RankType.RankDay:
            // RankDay and every other type, including RankMonth, use the day history here.
            default:
                var RankLastDay = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[0];
                if (RankLastDay.RankList.Find(g => g.UserId == RankLastDay.RankUser.UserId) != null && RankLastDay.RankList.Find(g => g.UserId == RankLastDay.RankUser.UserId).money != 0)
                {
                    RedTxt.transform.parent.gameObject.SetActive(true);
                    NameTxt.transform.localPosition = new Vector3(40f, 28, 0);
                    RedTxt.text = (RankLastDay.RankList.Find(g => g.UserId == RankLastDay.RankUser.UserId).money * 0.01f) + "元";
                    PointTxt.transform.localPosition = new Vector3(196, 28, 0);
                }
                else
                {
                    RedTxt.transform.parent.gameObject.SetActive(false);
                    NameTxt.transform.localPosition = new Vector3(55.9f, 0, 0);
                    PointTxt.transform.localPosition = new Vector3(196, 0, 0);
                }
                break;
        }
       
    }
}
