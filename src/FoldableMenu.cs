/*
 * Builds one tab of the past-rankings view: Init clears Content and adds a period for each
 * HistoryRankListData, with only the first one unfolded. A period's reward button runs the claim
 * in order: a click throttle, a check that RankUser is among the ranked rows, an optional account
 * binding through UIToolsTip, GetRankPayment, and then the order inquiry. The inquiry's result is
 * read from PersonalInfo.WXOrdinaryPaymentDatas. claimData and claimBtn carry the period being
 * claimed across these callbacks, so a claim started on another period before the replies arrive
 * replaces them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tab of LastRankPanel: a period per past cycle, newest first and unfolded, whose title folds
/// its list of LastRankItem rows. A period with Status 1 has a prize to claim, claimed as in
/// SmallRankingPanel: GetRankPayment, then the order inquiry.
/// </summary>
public class FoldableMenu : MonoBehaviour
{
    private Transform Content;
    private string cycle;
    private int lastOnClickTime;
    private HistoryRankListData claimData;
    private Button claimBtn;

    private void Awake()
    {
        Content = transform.Find("Viewport/Content");
    }

    public void Init(List<HistoryRankListData> datas, string cycle)
    {
        this.cycle = cycle;
        // Destroy takes effect at the end of the frame, so childCount stays steady through this
        // loop. The old periods vanish only then.
        for (int i = 0; i < Content.childCount; i++)
        {
            Destroy(Content.GetChild(i).gameObject);
        }
        // With null data the tab stays empty, but the cycle is still stored.
        if (datas == null)
        {
            return;
        }
        for (int i = 0; i < datas.Count; i++)
        {
            AddPeriod(datas[i], i == 0);
        }
    }

    private void AddPeriod(HistoryRankListData data, bool unfold)
    {
        Transform period = HNSingleton<ResourceLoader>.Instance.Load("UI/LastRankPeriod", Content).transform;
        period.localScale = Vector3.one;
        period.Find("Title/CycleTxt").GetComponent<Text>().text = data.RankCycle;
        Button rewardBtn = period.Find("Title/RewardBtn").GetComponent<Button>();
        rewardBtn.gameObject.SetActive(data.Status == 1);
        // The lambda captures this period's data and button, so each button claims its own period.
        rewardBtn.onClick.AddListener(() => OnClickRewardBtn(data, rewardBtn));
        GameObject list = period.Find("List").gameObject;
        period.Find("Title").GetComponent<Button>().onClick.AddListener(() => list.SetActive(!list.activeSelf));

        list.SetActive(true);
        if (data.RankList != null)
        {
            foreach (HistoryRankPlayerData player in data.RankList)
            {
                RankingUserData user = new RankingUserData();
                user.Avatar = player.Avatar;
                user.Index = player.Index;
                user.Name = player.Name;
                user.Score = player.Score.ToString();
                user.UserId = player.UserId;
                GameObject row = HNSingleton<ResourceLoader>.Instance.Load("UI/LastRankItem", list.transform);
                row.transform.localScale = Vector3.one;
                row.AddComponent<LastRankItem>().Open(user, player.money != 0, player.money);
            }
        }
        // The rows load their avatars on enable, which must come after Open.
        list.SetActive(false);
        // After the off-and-on toggle, only the first period (unfold true) is left open; the title
        // button folds and unfolds the list later.
        list.SetActive(unfold);
    }

    private void OnClickRewardBtn(HistoryRankListData data, Button btn)
    {
        // A click within 5 units of GetNowTimeInt after the last accepted one is refused and does
        // not reset the timer. lastOnClickTime starts at 0, so the first click passes.
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 5)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "点击过于频繁！");
            return;
        }
        lastOnClickTime = TimeManager.GetNowTimeInt();
        // The claim needs RankUser's UserId among RankList's rows. Claim later looks up that same
        // row for mID and money.
        if (data.RankList.Find(g => g.UserId == data.RankUser.UserId) == null)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "您没有达到奖励名次!");
            return;
        }
        claimData = data;
        claimBtn = btn;
        if (string.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.Unionid))
        {
            // Claim waits for WXAuthorizeClose. The handler removes itself before claiming, so a
            // later binding does not claim a second time.
            UIToolsTip.Instance.WXAuthorizeClose += WXAuthorizeClose;
            UIToolsTip.Instance.OpenDialog(DialogType.OKCancel, "玩家提现和云存档需要绑定微信，是否进行绑定", UIToolsTip.Instance.WXAuthorize, "绑定微信");
            return;
        }
        Claim();
    }

    private void WXAuthorizeClose()
    {
        UIToolsTip.Instance.WXAuthorizeClose -= WXAuthorizeClose;
        Claim();
    }

    private void Claim()
    {
        HistoryRankPlayerData player = claimData.RankList.Find(g => g.UserId == claimData.RankUser.UserId);
        ClientNET.Instance.GetRankPayment(player.mID, player.money, cycle, CallGetRankPaymentBack);
        BuriedPointCtl.SendTackEvent("Ranking_Get", new Dictionary<string, object>());
    }

    private void CallGetRankPaymentBack(RequestCallBackData data)
    {
        if (data.result)
        {
            // The button hides as soon as the payment is accepted, before the inquiry answers.
            // data.param, as text, is what the inquiry is sent.
            claimBtn.gameObject.SetActive(false);
            ClientNET.Instance.RequestWXOrderInquiry(data.param.ToString(), CallWXOrderInquiryBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, data.msg);
        }
    }

    private void CallWXOrderInquiryBack(RequestCallBackData data)
    {
        if (!data.result)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, data.msg);
            return;
        }
        WXOrdinaryPaymentData payment = HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas;
        // Status 3 gets the under-review notice. Any other status shows the server's message and
        // is logged with isWithdrawSuccess set to "Yes" only for status 1.
        if (payment.payStatus == 3)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "奖励正在审核中，会在1~2个工作日内发放给您！");
        }
        else
        {
            Dictionary<string, object> eventPara = new Dictionary<string, object>();
            eventPara.Add("isWithdrawSuccess", payment.payStatus == 1 ? "Yes" : "No");
            BuriedPointCtl.SendTackEvent("withdraw_view", eventPara);
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, payment.message);
        }
        // The past ranking is requested again with no callback, whatever the payment status was.
        ClientNET.Instance.RequestLastRanking(null);
    }
}
