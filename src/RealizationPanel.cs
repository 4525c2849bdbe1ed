/*
 * Runs the withdrawal panel as a lazily created singleton. It reads the tiers in
 * PersonalInfo.WithdrawRedDatas, picks a current tier, builds one WithdrawBtn per tier group and
 * fills the balance, coin and condition texts. Open and CallWithdrawalAmountList both run the same
 * refresh steps (pick tier, rebuild or refresh buttons, texts, balance), and UpdateUITxt must run
 * after SetCurWithdrawRedBtn because it reads CurSelectWithdrawRedBtnData. A withdrawal runs
 * OnClickImmediatelyBtn, an optional WeChat binding, then the payment request. The payment result
 * leads either to a manual-review notice or to OrderInquiry polling, whose callback asks for the
 * amount list again and so triggers the refresh.
 */
using System.Collections;
using System.Collections.Generic;
using DRASAZO.CaiChunJiaRedPacket;
using UnityEngine;
using UnityEngine.UI;

public class RealizationPanel : MonoBehaviour
{
    /// <summary> 实例 </summary>
    private static RealizationPanel instance;
    /// <summary>
    /// On first access this loads the panel prefab under the UI canvas, stretches it to its parent
    /// by zeroing both offsets and attaches this component; when the loaded object is active, Awake
    /// and so Find run as part of AddComponent.
    /// </summary>
    public static RealizationPanel Instance
    {
        get
        {
            if (instance == null)
            {
                //动态创建一个UI父物体;
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/WithdrawRedPanel", GameController.instance.UICanvas.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = go.AddComponent<RealizationPanel>();
            }
            return instance;
        }
    }
    /// <summary> 关闭按钮 </summary>
    private Button CloseBtn;
    /// <summary> 记录按钮 </summary>
    private Button recordBtn;
    /// <summary> 立即提现 </summary>
    private Button ImmediatelyBtn;

    /// <summary>
    /// Value of TimeManager.GetNowTimeInt at the last accepted click. It is shared by the record
    /// and withdraw buttons, so a click on one also blocks the other for the same interval.
    /// </summary>
    private int LastOnClickTime = 0;

    /// <summary> 当前红包数量 </summary>
    private Text RedBagCountTxt;
    /// <summary> 当前人民币 </summary>
    private Text GoldTxt;
    /// <summary> 当前广告次数</summary>
    private Text Condition1;
    /// <summary>所持广告币数量</summary>
    private Text ADNumTxt;
    /// <summary> 所需广告币数量 </summary>
    private Text ImmediatelyADBtnTxt;
    /// <summary> 预制组件上级节点 </summary>
    private Transform WithdrawPartent;

    /// <summary>
    /// True while OrderInquiry is still waiting for a final pay status; CallWXOrderInquiryBack
    /// clears it once a status other than 3 arrives, and that ends the polling loop.
    /// </summary>
    bool orderPending = true;
    /// <summary>
    /// Number of inquiry requests sent by the current OrderInquiry run.
    /// </summary>
    int pollCount = 0;

    /// <summary> 描述 </summary>
    private Text propTxt;

    /// <summary> 是否已经获取 </summary>
    private bool isFind = false;
    /// <summary> 是否已经载入 </summary>
    private bool isLoad = false;
    /// <summary> 当前选择提现档位 </summary>
    public WithdrawRedBtnData CurSelectWithdrawRedBtnData;
    /// <summary>
    /// Buttons created by UpdateBtn, one per tier group, in the same order as the config list so
    /// they can be refreshed by index.
    /// </summary>
    public List<WithdrawBtn> withdrawBtns;

    private void Awake()
    {
        Find();
    }

    /// <summary> 查找不同物体 </summary>
    private void Find()
    {
        // Guards against running twice, which would add duplicate onClick listeners to the three
        // buttons.
        if (isFind)
        {
            return;
        }
        isFind = true;
        CloseBtn = transform.Find("Bg/Top/closeBtn/btn").GetComponent<Button>();
        recordBtn = transform.Find("Bg/Top/recordBtn").GetComponent<Button>();
        RedBagCountTxt = transform.Find("Bg/Top/Image/RedBagCountTxt").GetComponent<Text>();
        GoldTxt = transform.Find("Bg/Top/Image/GoldTxt").GetComponent<Text>();
        Condition1 = transform.Find("Bg/Bottom/bottom/Condition1").GetComponent<Text>();
        ADNumTxt = transform.Find("Bg/Bottom/bottom/ADNum").GetComponent<Text>();
        ImmediatelyBtn = transform.Find("Bg/Bottom/ImmediatelyBtn").GetComponent<Button>();
        WithdrawPartent = transform.Find("Bg/Content/Scroll View/Viewport/Content");
        ImmediatelyADBtnTxt = ImmediatelyBtn.transform.Find("ADText").GetComponent<Text>();


        recordBtn.onClick.AddListener(OnClickrecordBtn);
        CloseBtn.onClick.AddListener(OnClickCloseBtn);
        ImmediatelyBtn.onClick.AddListener(OnClickImmediatelyBtn);

        UpdateGoldTxt();
        propTxt = transform.Find("Bg/Bottom/bottom/PropText").GetComponent<Text>();
    }

    /// <summary> 点击关闭按钮 </summary>
    private void OnClickCloseBtn()
    {
        // Restores the flag that Open sets to false when the panel comes to the front.
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = true;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps one WithdrawBtn per config group. The first call clears the existing children of the
    /// scroll content and instantiates the buttons. Later calls only pass fresh data to the
    /// existing buttons by index, so they assume the config has no more groups than when the
    /// buttons were built.
    /// </summary>
    private void UpdateBtn()
    {
        if (WithdrawPartent==null)
        {
            return;
        }

        List<WithdrawRedListConfigData> tierGroups = HNSingleton<PersonalInfo>.Instance.WithdrawRedDatas.config;
        if (isLoad)
        {
            for (int i = 0; i < tierGroups.Count; i++)
            {
                withdrawBtns[i].GetData(tierGroups[i]);
            }
            return;
        }
        isLoad = true;
        // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay stable
        // while this loop walks every child.
        if (WithdrawPartent.childCount > 0)
        {
            for (int i = 0; i < WithdrawPartent.childCount; i++)
            {
                Destroy(WithdrawPartent.GetChild(i).gameObject);
            }
        }

        if (withdrawBtns == null)
        {
            withdrawBtns = new List<WithdrawBtn>();
        }
        for (int i = 0; i < tierGroups.Count; i++)
        {
            GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/WithdrawBtn", WithdrawPartent);
            WithdrawBtn btn = go.AddComponent<WithdrawBtn>();
            go.transform.localScale = Vector3.one;
            btn.GetData(tierGroups[i]);
            withdrawBtns.Add(btn);
        }
        Debug.Log("end");
    }

    /// <summary>
    /// Always refreshes the coin count, but refreshes the cost and condition texts only when a tier
    /// is selected. UpdateWithdrawCondition relies on this null check, because its last part reads
    /// CurSelectWithdrawRedBtnData without testing it.
    /// </summary>
    private void UpdateUITxt()
    {
        // 更新所持广告币
        ADNumTxt.text = HNSingleton<PersonalInfo>.Instance.AdNum.ToString();
        if (CurSelectWithdrawRedBtnData == null)
        {
            return;
        }
        Debug.Log("ImmediatelyADBtnTxt+" + ImmediatelyADBtnTxt);
        Debug.Log("CurSelectWithdrawRedBtnData+" + CurSelectWithdrawRedBtnData);
        Debug.Log("CurSelectWithdrawRedBtnData+" + CurSelectWithdrawRedBtnData.id);
        // 更新提现所需广告币
        ImmediatelyADBtnTxt.text = CurSelectWithdrawRedBtnData.video_coin.ToString();
        // 更新提现条件
        UpdateWithdrawCondition();
    }

    /// <summary>
    /// Picks the current tier from the first group that has status-1 entries. The first entry whose
    /// prerequisite is not at status 1 wins, and if every prerequisite is at status 1 the first
    /// entry is kept. Example: with entries A and B, where A's prerequisite has status 1 and B's
    /// does not, the first pass sets A, then B replaces it and the loop stops. When nothing is
    /// available, the previous selection stays unchanged.
    /// </summary>
    private void SetCurWithdrawRedBtn()
    {
        List<WithdrawRedBtnData> buttonListdata = GetCurWithdrawRedBtn();
        if (buttonListdata == null || buttonListdata.Count == 0)
        {
            Debug.Log("无可提现");
            return;
        }
        for (int i = 0; i < buttonListdata.Count; i++)
        {
           if(!GetPrerequisitesIdStatus(buttonListdata[i].prerequisites_id))
            {
                CurSelectWithdrawRedBtnData = buttonListdata[i];
                break;
            }
           else
            {
                CurSelectWithdrawRedBtnData = buttonListdata[0];
            }
               
        }
        Debug.Log("SetCurWithdrawRedBtn+" + CurSelectWithdrawRedBtnData);
    }

    /// <summary>
    /// Scans groups in config order and returns the status-1 entries of the first group that has
    /// any, or null when no group has one. FindAll returns an empty list rather than null when
    /// nothing matches, so the Count check decides.
    /// </summary>
    private List<WithdrawRedBtnData> GetCurWithdrawRedBtn()
    {
        List<WithdrawRedListConfigData> tierGroups = HNSingleton<PersonalInfo>.Instance.WithdrawRedDatas.config;

        for (int i = 0; i < tierGroups.Count; i++)
        {
            List<WithdrawRedBtnData> data = tierGroups[i].data.FindAll(g => g.status == 1);
            Debug.Log("data" + data);
            if (data != null && data.Count != 0)
            {
                return data;
            }
        }
        return null;
    }

   /// <summary>
   /// Returns whether the entry with this id has status 1, taken from the first group that contains
   /// the id. An id found in no group yields false, which SetCurWithdrawRedBtn treats as a
   /// selectable tier.
   /// </summary>
   public bool GetPrerequisitesIdStatus(int id)
    {
        List<WithdrawRedListConfigData> tierGroups = HNSingleton<PersonalInfo>.Instance.WithdrawRedDatas.config;

        for (int i = 0; i < tierGroups.Count; i++)
        {
            for (int j=0;j< tierGroups[i].data.Count;j++)
            {
                if (tierGroups[i].data.Find(w => w.id == id) != null)
                {
                    return tierGroups[i].data.Find(w => w.id == id).status==1;
                }

               
            }
        }
        return false;
    }

    /// <summary> 点击提现记录按钮 </summary>
    private void OnClickrecordBtn()
    {
        // Ignores a click that comes less than one GetNowTimeInt unit after the previous accepted
        // click on either button.
        if (TimeManager.GetNowTimeInt() - LastOnClickTime < 1)
        {
            return;
        }
        LastOnClickTime = TimeManager.GetNowTimeInt();
        ClientNET.Instance.RequestWithDrawRecord(RequestWithDrawRecordBack);
    }

    /// <summary> 请求提现记录 </summary>
    private void RequestWithDrawRecordBack(RequestCallBackData data)
    {
        // A failed request and a successful one with no payload show the same no-records notice;
        // only a non-null param opens the record window.
        if (data.result)
        {
            if (data.param == null)
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "暂无提现记录！");
                return;
            }

            WithDrawRecordWin.Instance.OnInit(data.param);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "暂无提现记录！");
        }
    }

    /// <summary> 更新红包数量与金额显示 </summary>
    private void UpdateGoldTxt()
    {
        // Each text is skipped while it is still unassigned.
        if (RedBagCountTxt != null)
        {
            RedBagCountTxt.text = HNSingleton<PersonalInfo>.Instance.RedBagCount.ToString();
        }
        if (GoldTxt != null)
        {
            // Converts RedBagCount at 10000 per yuan, e.g. 12345 is shown as "≈1.2345元".
            GoldTxt.text = string.Format("≈{0}元", HNSingleton<PersonalInfo>.Instance.RedBagCount / 10000.0);
        }
    }

    /// <summary> 提现按钮 </summary>
    private void OnClickImmediatelyBtn()
    {
        if (TimeManager.GetNowTimeInt() - LastOnClickTime < 1)
        {
            return;
        }
        LastOnClickTime = TimeManager.GetNowTimeInt();

        if (CurSelectWithdrawRedBtnData == null)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "无可提现");
            return;
        }
        // A player without a Unionid must bind WeChat first. WXAuthorizeClose is subscribed so
        // that the withdrawal resumes when the authorize dialog closes.
        if (string.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.Unionid))
        {
            UIToolsTip.Instance.WXAuthorizeClose += WXAuthorizeClose;
            UIToolsTip.Instance.OpenDialog(DialogType.OKCancel, "玩家提现和云存档需要绑定微信，是否进行绑定", UIToolsTip.Instance.WXAuthorize, "绑定微信");
            return;
        }

        // Compares the balance (RedBagCount / 10000) with the tier amount (money / 100) using a
        // strict greater-than. For example, RedBagCount 5000 gives 0.5 against money 30 giving
        // 0.3, so the request is sent, while an exactly equal balance is refused.
        if (HNSingleton<PersonalInfo>.Instance.RedBagCount * 0.0001f > CurSelectWithdrawRedBtnData.money*0.01f)
        {
            // The result of this request arrives in CallWXOrdinaryPaymentBack.
            ClientNET.Instance.RequestWXOrdinaryPayment(CurSelectWithdrawRedBtnData.id, CurSelectWithdrawRedBtnData.money, CallWXOrdinaryPaymentBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "红包金额不足");
        }
    }

    /// <summary> 输入提现 </summary>
    private void WXAuthorizeClose()
    {
        // Unsubscribes itself first so it runs once per binding prompt, then repeats the balance
        // check and request from OnClickImmediatelyBtn. It does not check again whether a Unionid
        // is now present.
        UIToolsTip.Instance.WXAuthorizeClose -= WXAuthorizeClose;
        if (HNSingleton<PersonalInfo>.Instance.RedBagCount * 0.0001f > CurSelectWithdrawRedBtnData.money * 0.01f)
        {
            ClientNET.Instance.RequestWXOrdinaryPayment(CurSelectWithdrawRedBtnData.id, CurSelectWithdrawRedBtnData.money, CallWXOrdinaryPaymentBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "红包金额不足");
        }
    }

    /// <summary> 普通提现返回 </summary>
    private void CallWXOrdinaryPaymentBack(RequestCallBackData requestCallBackData)
    {

        if (requestCallBackData.result)
        {
            // A tier with is_review 0 is polled for its result. Any other value means the order
            // waits for manual review, so only the balance text is refreshed.
            if (CurSelectWithdrawRedBtnData.is_review == 0)
            {
                StartCoroutine(OrderInquiry());
            }

            else
            {
                UpdateGoldTxt();
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "该订单需要人工审核，请稍后在提现记录中查询");
            }
        }
        else
        {

            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg);

        }
    }

    /// <summary> 查询微信提现订单 </summary>
    IEnumerator OrderInquiry()
    {
        // Sends up to 11 inquiries 0.3 seconds apart (pollCount 0 through 10 pass the check), each
        // for the order id stored in PersonCenterUserInfos. It stops early once a callback clears
        // orderPending.
        orderPending = true;
        pollCount = 0;
        while (pollCount <= 10 && orderPending)
        {
            pollCount = pollCount + 1;
            ClientNET.Instance.RequestWXOrderInquiry(HNSingleton<PersonalInfo>.Instance.PersonCenterUserInfos.orderID, CallWXOrderInquiryBack);
            yield return new WaitForSeconds(0.3f);
        }
        // Still pending after the last wait: the panel is refreshed through the amount list, the
        // stored payment message is shown and the withdrawal is tracked as unsuccessful.
        if (orderPending)
        {
            ClientNET.Instance.GetWithdrawalAmountList(CallWithdrawalAmountList);
            UpdateGoldTxt();
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.message);
            BuriedPointCtl.SendTackEvent("withdraw_view", new Dictionary<string, object>()
            {
                {"isWithdrawSuccess","No"}
            });
            yield return null;
        }
    }

    /// <summary> 查询订单返回 </summary>
    private void CallWXOrderInquiryBack(RequestCallBackData requestCallBackData)
    {
        // Skips responses that arrive after a final status has already been handled in this run.
        if (!orderPending)
        {
            return;
        }
        if (requestCallBackData.result)
        {
            // Pay status 3 leaves the order pending so that OrderInquiry sends another request;
            // any other status is final.
            if (HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.payStatus == 3)
            {
                orderPending = true;
                return;
            }
            else
            {
                orderPending = false;
            }
            // Requesting the amount list leads to CallWithdrawalAmountList, which reselects the
            // tier and refreshes every text.
            ClientNET.Instance.GetWithdrawalAmountList(CallWithdrawalAmountList);
            // Status 1 is tracked as a successful withdrawal and every other final status as a
            // failure.
            if (HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.payStatus == 1)
            {
                BuriedPointCtl.SendTackEvent("withdraw_view", new Dictionary<string, object>()
                {
                {"isWithdrawSuccess","Yes"}
                });
            }
            else
            {
                BuriedPointCtl.SendTackEvent("withdraw_view", new Dictionary<string, object>()
                {
                {"isWithdrawSuccess","No"}
                });
            }

            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.message);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg);
        }
    }

    /// <summary> 查询提现金额列表返回 </summary>
    private void CallWithdrawalAmountList(RequestCallBackData requestCallBackData)
    {
        // 选择提现档位
        SetCurWithdrawRedBtn();
        // 更新红包数量
        UpdateGoldTxt();
        // 更新预制组建
        UpdateBtn();
        // 更新ui文字
        UpdateUITxt();
        // Also refreshes the red packet text on the main UI so it matches the panel.
        UIManager.Instance.UpdateBagRedText();
    }

    /// <summary> 打开 </summary>
    public void Open()
    {
        // OnClickCloseBtn sets this flag back to true. SetAsLastSibling draws the panel above its
        // siblings on the canvas.
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        this.gameObject.SetActive(true);
        this.transform.SetAsLastSibling();
        // 选择提现档位
        SetCurWithdrawRedBtn();
        // 更新ui文字
        UpdateUITxt();
        // 更新预制组建
        UpdateBtn();
        // 更新红包数量
        UpdateGoldTxt();

    }

    /// <summary> 更新提现条件 </summary>
    private void UpdateWithdrawCondition()
    {
        // Checks the sign, level and ads conditions in that order and shows the first unmet one.
        // For example, sign with current 2 and condition 5 shows 需签到5次，已签到2/5次. An unmet
        // fiends_level returns without changing Condition1. Only when every listed condition is
        // met, or the list is empty, does the method fall through to the video-coin cost.
        if (CurSelectWithdrawRedBtnData != null)
        {
            List<WithdrawCondition> dataList = CurSelectWithdrawRedBtnData.condition;
            if (dataList != null && dataList.Count > 0)
            {
                // This hint stays while a condition is unmet; the text at the end replaces it only
                // when all conditions are met.
                propTxt.text = "观看广告，消除方块，签到可获得经验";
                // 检查是否有 name为sign的
                if (dataList.Find(t => t.name == "sign") != null)
                {
                    WithdrawCondition data = dataList.Find(t => t.name == "sign");
                    if (data.current < data.condition)
                    {
                        Condition1.text = string.Format("需签到<color=#FF0000>{0}</color>次，已签到{1}/{2}次", data.condition, data.current,data.condition);
                        return;
                    }
                }
                // 检查是否有 name为level的
                if (dataList.Find(t => t.name == "level") != null)
                {
                    WithdrawCondition data = dataList.Find(t => t.name == "level");
                    if (data.current < data.condition)
                    {
                        Condition1.text = string.Format("玩家等级需达到<color=#FF0000>{0}</color>级，当前<color=#FF0000>{1}</color>级", data.condition, data.current);
                        return;
                    }
                }
                // 检查是否有 ads 
                if (dataList.Find(t => t.name == "ads") != null)
                {
                    WithdrawCondition data = dataList.Find(t => t.name == "ads");
                    if (data.current < data.condition)
                    {
                        Condition1.text = string.Format("玩家总观看广告次数需达到<color=#FF0000>{0}</color>次，当前<color=#FF0000>{1}</color>次", data.condition, data.current);
                        return;
                    }
                }
                if (dataList.Find(t => t.name == "fiends_level") != null)
                {
                    WithdrawCondition data = dataList.Find(t => t.name == "fiends_level");
                    if (data.current < data.condition)
                    {
                        return;
                    }
                }
            }
        }
        // This part is reached only with a selected tier, because UpdateUITxt returns before
        // calling this method when none is chosen.
        propTxt.gameObject.SetActive(true);
        // The held coins are shown in green when AdNum covers video_coin and in red otherwise,
        // e.g. AdNum 3 against 5 shows a red 3/5.
        if (HNSingleton<PersonalInfo>.Instance.AdNum >= CurSelectWithdrawRedBtnData.video_coin)
        {
            Condition1.text = string.Format("消耗视屏币(<color=#36BA40>{0}</color>/{1})", HNSingleton<PersonalInfo>.Instance.AdNum, CurSelectWithdrawRedBtnData.video_coin);
        }
        else
        {
            Condition1.text = string.Format("消耗视屏币(<color=#FF0000>{0}</color>/{1})", HNSingleton<PersonalInfo>.Instance.AdNum, CurSelectWithdrawRedBtnData.video_coin);
        }
        propTxt.text = "满足条件即可提现，每日不限提现次数";
    }

}
