/*
 * Configures one withdrawal amount button from a WithdrawRedListConfigData group. GetData binds
 * child widgets once, UpdateData picks the entry and count to show, and UpdateUIShow chooses the
 * active or greyed look. Availability also depends on a prerequisite entry, looked up by id across
 * every group in PersonalInfo's WithdrawRedDatas.config. The click listener acts only for the
 * greyed look and explains why the amount is unavailable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WithdrawBtn : MonoBehaviour
{
    public int Id { get; set; }
    public int Money { get; set; }
    /// <summary>
    /// -1 marks unlimited, 0 means none left, and any other value is the number of status-1
    /// entries.
    /// </summary>
    public int Count = 0;
    public bool Status { get; set; }
    public int PrerequisitesId { get; set; }
    /// <summary>
    /// True when the button has the active look; the click listener then does nothing.
    /// </summary>
    public bool isOnClick = false;
    Transform Select;
    Transform off;
    Text value;
    Text PromptCountTxt;
    Text NoCountTxt;
    bool isFind = false;

    WithdrawRedListConfigData RedListConfigData;

    public void GetData(WithdrawRedListConfigData configData)
    {
        Find();
        RedListConfigData = configData;
        UpdateData();
        UpdateUIShow();
    }

    /// <summary>
    /// Picks what the button shows from its group: an open type-3 entry means unlimited (Count -1);
    /// otherwise Count is the number of status-1 entries, and with none the first entry is shown
    /// with Count 0.
    /// </summary>
    void UpdateData()
    {
        {
            List<WithdrawRedBtnData> RedBtnDatas = RedListConfigData.data;
            if (RedBtnDatas.Find(i => i.type == 3 && i.status == 1) != null)
            {
                // Values come from the first status-1 entry in list order, which need not be the
                // type-3 entry matched above.
                Id = RedBtnDatas.Find(g => g.status == 1).id;
                Money = RedBtnDatas.Find(g => g.status == 1).money;
                Status = RedBtnDatas.Find(g => g.status == 1).status == 1;
                PrerequisitesId = RedBtnDatas.Find(g => g.status == 1).prerequisites_id;
                NoCountTxt.transform.parent.gameObject.SetActive(true);
                NoCountTxt.text = "不限次数";
                PromptCountTxt.transform.parent.gameObject.SetActive(false);
                // Money is in hundredths of a yuan: 250 shows as 2.5元.
                value.text = Money * 0.01 + "元";
                Count = -1;
                return;
            }
            if (RedBtnDatas.Find(f => f.status == 1) != null)
            {
                Id = RedBtnDatas.Find(g => g.status == 1).id;
                Money = RedBtnDatas.Find(g => g.status == 1).money;
                Status = RedBtnDatas.Find(g => g.status == 1).status == 1;
                PrerequisitesId = RedBtnDatas.Find(g => g.status == 1).prerequisites_id;
                NoCountTxt.transform.parent.gameObject.SetActive(false);
                PromptCountTxt.transform.parent.gameObject.SetActive(true);
                // Example: entries with statuses 1, 1, 0 and no open type 3 give Count 2, plus the
                // first status-1 entry's id and money.
                Count = RedBtnDatas.FindAll(a => a.status == 1).Count;
                PromptCountTxt.text = $"剩余{Count}次";
                value.text = Money * 0.01 + "元";
                return;
            }
            else
            {
                // An empty data list throws here, since neither branch above handles it.
                Id = RedBtnDatas[0].id;
                Money = RedBtnDatas[0].money;
                Status = RedBtnDatas[0].status == 1;
                PrerequisitesId = RedBtnDatas[0].prerequisites_id;
                NoCountTxt.transform.parent.gameObject.SetActive(false);
                PromptCountTxt.transform.parent.gameObject.SetActive(true);
                PromptCountTxt.text = "剩余0次";
                value.text = Money * 0.01 + "元";
                Count = 0;
                return;
            }
        }
    }

    void UpdateUIShow()
    {
        // Greyed when the prerequisite entry already has status 1 or nothing is left. An unknown
        // prerequisite id counts as false, so only Count decides.
        if (GetPrerequisitesIdStatus(PrerequisitesId) || Count == 0)
        {
            isOnClick = false;
            Select.gameObject.SetActive(false);
            off.gameObject.SetActive(true);
            ColorUtility.TryParseHtmlString("#8B72BC", out var c);
            value.color = c;
        }
        else
        {
            isOnClick = true;
            Select.gameObject.SetActive(true);
            off.gameObject.SetActive(false);
            ColorUtility.TryParseHtmlString("#7F3BFF", out var c);
            value.color = c;
        }
    }

    public bool GetPrerequisitesIdStatus(int id)
    {
        // Scans groups in order and returns the status of the first entry with this id. Groups
        // with empty data are skipped because the inner loop never runs, and a missing id gives
        // false.
        List<WithdrawRedListConfigData> Data = HNSingleton<PersonalInfo>.Instance.WithdrawRedDatas.config;
        for (int j = 0; j < Data.Count; j++)
        {
            for (int i = 0; i < Data[j].data.Count; i++)
            {
                if (Data[j].data.Find(f => f.id == id) != null)
                {
                    return Data[j].data.Find(f => f.id == id).status == 1;
                }
            }
        }
        return false;
    }

    public int GetPrerequisitesIdMoney(int id)
    {
        // Same search as GetPrerequisitesIdStatus, but returns the money, or 0 when no entry has
        // this id.
        List<WithdrawRedListConfigData> Data = HNSingleton<PersonalInfo>.Instance.WithdrawRedDatas.config;
        for (int j = 0; j < Data.Count; j++)
        {
            for (int i = 0; i < Data[j].data.Count; i++)
            {
                if (Data[j].data.Find(f => f.id == id) != null)
                {
                    return Data[j].data.Find(f => f.id == id).money;
                }
            }
        }
        return 0;
    }

    void Find()
    {
        if (isFind)
        {
            return;
        }
        isFind = true;

        Select = transform.Find("Select");
        off = transform.Find("Off");
        value = transform.Find("value").GetComponent<Text>();
        PromptCountTxt = transform.Find("PromptCount/Text").GetComponent<Text>();
        NoCountTxt = transform.Find("NoCount/Text").GetComponent<Text>();
        // Registered once because of isFind, and reads Count and PrerequisitesId at click time, so
        // it reflects the latest GetData. Example: a prerequisite with money 200 prompts 请先提现2元.
        GetComponent<Button>().onClick.AddListener(() =>
        {
            if (isOnClick)
            {
                return;
            }
            if (Count == 0)
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, $"当前金额已提现");
            }
            else
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, $"请先提现{GetPrerequisitesIdMoney(PrerequisitesId) * 0.01}元");
            }
        });
    }
}
