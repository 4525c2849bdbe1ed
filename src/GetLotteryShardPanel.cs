/*
 * Shows a prize-wheel shard reward and the player's progress toward the full item. Show records
 * the gained count in PersonalInfo.PrizeWheelSaveDatas, creating the list or the entry for the id
 * when either is missing. UpdateUI then draws the gained amount, the current and maximum counts,
 * the fill bar and the icon. Either button runs the caller's action, plays the reward sound,
 * clears the native ad view and hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetLotteryShardPanel : MonoBehaviour
{
    private static GetLotteryShardPanel instance;
    /// <summary>
    /// Uses the UI/GetPropPanel prefab, and because there is no Awake, Show calls Find itself.
    /// </summary>
    public static GetLotteryShardPanel Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UI/GetPropPanel", GameController.instance.UICanvas.transform);
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = obj.AddComponent<GetLotteryShardPanel>();
            }
            return instance;
        }
    }
    private Image ItemIcon;
    private Button ReceiveBtn;
    private Image CountBar;
    private Text CountText;
    private Text numText;
    private bool isFind;
    private Button CloseBtn;
    /// <summary>
    /// Caller's callback, replaced on each Show and run when either button closes the panel.
    /// </summary>
    private Action _action;

    private void Find()
    {
        if (isFind)
            return;
        // Set before the lookups so that later Show calls do not add the listeners again.
        isFind = true;
        ItemIcon = transform.Find("Bg/Bg1/ItemIcon").GetComponent<Image>();
        ReceiveBtn = transform.Find("Bg/Bg1/ReceiveBtn").GetComponent<Button>();
        CloseBtn = transform.Find("Bg/Bg1/CloseBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(() =>
        {
            _action?.Invoke();
            ADManager.Instance.CleanNativeView();
            AudioManager.instance.PlayOneShotClip("Reward");
            this.gameObject.SetActive(false);
        });
        ReceiveBtn.onClick.AddListener(() =>
        {
            _action?.Invoke();
            AudioManager.instance.PlayOneShotClip("Reward");
            ADManager.Instance.CleanNativeView();
            this.gameObject.SetActive(false);
        });
        CountBar = transform.Find("Bg/Bg1/CountBg/CountBar").GetComponent<Image>();
        CountText = transform.Find("Bg/Bg1/CountBg/Text").GetComponent<Text>();
        numText = transform.Find("Bg/Bg1/Num").GetComponent<Text>();
    }
    public void Show(int id, int count, Action action)
    {
        UIToolsTip.Instance.ShowIntersitialAndNative(PanelType.Lucky_draw_props);
        ADManager.Instance.ShowBanner();
        gameObject.SetActive(true);
        Find();
        // A new entry starts at the gained count, with its maximum copied from num on the matching
        // PrizeWheelList config row.
        if(HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas == null)
        {
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas = new List<PrizeWheelSaveData>();
            PrizeWheelSaveData data = new PrizeWheelSaveData();
            data.id = id;
            data.CurCount = count;
            data.MaxCount = HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == id).num;
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Add(data);
        }
        else if(HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Find(d => d.id == id) == null)
        {
            PrizeWheelSaveData data = new PrizeWheelSaveData();
            data.id = id;
            data.CurCount = count;
            data.MaxCount = HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == id).num;
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Add(data);
        }
        else
        {
            // An existing entry accumulates: 3 of 10 plus 2 becomes 5 of 10.
            HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Find(d => d.id == id).CurCount += count;
        }
        // Stored after the save data is updated. The button lambdas read _action when clicked, so
        // the callback from the latest Show is the one that runs.
        _action = action;

        UpdateUI(id, count);
    }
    private void UpdateUI(int id, int count)
    {
        // Shows the count just gained, not the running total.
        numText.text = string.Format("x{0}", count);
        int curcount = HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Find(d => d.id == id).CurCount;
        int maxCount = HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Find(d => d.id == id).MaxCount;
        CountText.text = string.Format("{0}/{1}", curcount, maxCount);
        // The cast avoids integer division, so 5 of 10 gives 0.5 rather than 0.
        CountBar.fillAmount = (float)curcount / maxCount;
        ItemIcon.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/PrizeWheel/type_" + id);
    }
}
