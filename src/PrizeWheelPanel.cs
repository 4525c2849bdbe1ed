/*
 * Runs a prize wheel panel. It builds itself from a prefab under the UI canvas, lays out one wheel
 * slot per configured prize, and puts every spin behind a server ad request, a rewarded video and
 * a server ad check. Only after that check succeeds does a spin use up a chance and pick a reward
 * id. It then tweens the wheel so the chosen slot lands where slot 0 started, and hands the reward
 * to another panel through timed Invoke calls. The spin count, shard progress and config all live
 * on the shared PersonalInfo singleton.
 */
using DG.Tweening;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PrizeWheelPanel : MonoBehaviour
{
    private static PrizeWheelPanel instance;
    /// <summary>
    /// The first access loads the prefab under the UI canvas, resets its scale, zeroes both offset
    /// corners so it fills its parent, and attaches this component. Later accesses return that same
    /// component.
    /// </summary>
    public static PrizeWheelPanel Instance
    {
        get
        {
            //如果没有就自动生成一个 挂载 初始化  

            if (instance == null)
            {
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/PrizeWheelPanel", GameController.instance.UICanvas.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = go.AddComponent<PrizeWheelPanel>();
            }
            return instance;
        }
    }
    #region 组件
    /// <summary>
    /// 加载判断
    /// </summary>
    private bool isFind = false;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Button CloseBtn;
    /// <summary>
    /// 抽奖按钮
    /// </summary>
    private Button lotteryBtn;

    /// <summary>
    /// 抽奖次数提示
    /// </summary>
    private Text promptText;
    /// <summary>
    /// 转盘父级
    /// </summary>
    private Transform RotatePartent;

    /// <summary>
    /// 奖励进度条
    /// </summary>
    List<Image> JinduImg;
    /// <summary>
    /// 奖励领取
    /// </summary>
    List<Text> jinduText;
    /// <summary>
    /// 规则说明
    /// </summary>
    private Button RuleBtn;
    /// <summary>
    /// 地址按钮
    /// </summary>
    private Button AddressBtn;
    #endregion
    #region 属性

    #endregion
    #region 方法
    #region 初始设置

    private void Awake()
    {
        Find();
        LoadPrizeWheelUI();
    }
    private void Find()
    {
        if (isFind)
        {
            return;
        }
        // The flag is set before the lookups, so the child lookups and the button listeners are
        // wired at most once even if Find is called again.
        isFind = true;
        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(() => { Close(); });
        lotteryBtn = transform.Find("Bg/Bg/LotteryBtn").GetComponent<Button>();
        lotteryBtn.onClick.AddListener(OnClickLotteryBtn);
        promptText = lotteryBtn.transform.Find("PromptText").GetComponent<Text>();
        RotatePartent = transform.Find("Bg/Bg/RotatePartent");
        JinduImg = new List<Image>();
        jinduText = new List<Text>();
        // The loop expects exactly four reward bars named Reward1 to Reward4. UpdateShard later
        // pairs them by position with PrizeWheelSaveDatas.
        for (int i = 0; i < 4; i++)
        {
            Image img = transform.Find($"RewardBg/Reward{i + 1}/JinduBack/Jindu").GetComponent<Image>();
            JinduImg.Add(img);
            Text text = transform.Find($"RewardBg/Reward{i + 1}/JinduBack/Jindu/Text").GetComponent<Text>();
            jinduText.Add(text);
        }
        RuleBtn = transform.Find("Bg/RuleBtn").GetComponent<Button>();
        AddressBtn = transform.Find("Bg/AddressTxt/Btn").GetComponent<Button>();
        //说明按钮
        RuleBtn.onClick.AddListener(OnClickRuleBtn);
        //地址按钮
        AddressBtn.onClick.AddListener(OnClickAddressBtn);
    }
    #endregion

    #region 功能方法
    private void OnClickRuleBtn()
    {
        PrizeInfo.Instance.Open();
        BuriedPointCtl.SendTackEvent("draw_rules");
    }

    private void OnClickAddressBtn()
    {
        PlayerAddress.Instance.Open();
    }

    private void Close()
    {
        // The main-screen red dot stays on only while spins remain. The panel then marks the main
        // panel as current again and refreshes game data before hiding itself.
        if (UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.PrizeWheelCount) > 0)
        {
            UIManager.Instance.LucktWheelReddot.gameObject.SetActive(true);
        }
        else
        {
            UIManager.Instance.LucktWheelReddot.gameObject.SetActive(false);
        }
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = true;
        UIToolsTip.Instance.UpdateGameData();
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 开启界面
    /// </summary>
    public void Open()
    {
        // Sends the view event with an empty payload, clears the main-panel flag and shows a
        // banner ad. It then refreshes the shard bars so they show any progress made since the
        // last opening.
        Dictionary<string, object> data = new Dictionary<string, object>();
        BuriedPointCtl.SendTackEvent("Turntable_view", data);
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        ADManager.Instance.ShowBanner();
        gameObject.SetActive(true);
        UpdateShard();

    }
    /// <summary>
    /// 加载抽奖ui
    /// </summary>
    private void LoadPrizeWheelUI()
    {
        // Slots are laid out against a zero parent rotation, because GetRotateAngle assumes slot i
        // sits at -slotAngle * i. With 8 prizes slotAngle is 45, so slots 0, 1 and 2 face 0, -45
        // and -90 degrees.
        RotatePartent.eulerAngles = Vector3.zero;
        float slotAngle = 360f / HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Count;
        for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Count; i++)
        {
            GameObject child = HNSingleton<ResourceLoader>.Instance.Load("UI/PrizeWheelItem", RotatePartent);
            RectTransform recttransform = child.GetComponent<RectTransform>();
            recttransform.anchoredPosition3D = Vector3.zero;
            recttransform.localScale = Vector3.one;
            recttransform.eulerAngles = new Vector3(0, 0, -slotAngle * i);
            SetPrizeWheelItemData(child.transform, HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList[i]);
        }
        promptText.text = "剩余次数:" + UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.PrizeWheelCount).ToString();
    }

    /// <summary>
    /// Fills a slot's label from the config name and picks its icon sprite by prize type; for
    /// example, type 3 loads Texture/PrizeWheel/type_3.
    /// </summary>
    public void SetPrizeWheelItemData(Transform go, PrizeWheelData data)
    {
        go.Find("CountText").GetComponent<Text>().text = data.name.ToString();
        go.Find("RewardIcon").GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite($"Texture/PrizeWheel/type_{data.type}");
    }
    /// <summary>
    /// 点击抽奖按钮
    /// </summary>
    private void OnClickLotteryBtn()
    {
        // With no spins left, the stored count is written back as 0 and no ad is requested, so a
        // negative count is also reset here.
        if (UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.PrizeWheelCount) <= 0)
        {
            UIToolsTip.SetString(0, out HNSingleton<PersonalInfo>.Instance.PrizeWheelCount);
            return;
        }
        // The reward type and ad type are stored on PersonalInfo, and that same ad type is passed
        // to the server request. CallExpressRewardAdBack continues the chain.
        HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.Turntable;
        HNSingleton<PersonalInfo>.Instance.adType = AdType.LotteryStartAd;
        ClientNET.Instance.RequestExpressRewardAd(HNSingleton<PersonalInfo>.Instance.adType, 0, CallExpressRewardAdBack);
    }

    /// <summary>
    /// 获取本次抽奖的索引
    /// </summary>
    /// <returns></returns>
    private int GetRewardId()
    {
        ////随机一个数
        int id = Random.Range(1, 9);
        ////如果该索引没有达到最大上限则奖励
        if (HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Count > 0 && HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Find(data => data.id == id) != null && HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Find(data => data.id == id).CurCount + 1
 == HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas.Find(data => data.id == id).MaxCount)
        {
            // Random.Range with ints excludes the upper bound, so id is 1 to 8. An id whose save
            // record has CurCount exactly one below MaxCount is drawn again through recursion. Ids
            // with no record, or at any other count, are returned. Example: a record for id 3 at
            // 9/10 rerolls, but at 4/10 or 10/10 it returns 3.
            return GetRewardId();
        }
        return id;
    }
    /// <summary>
    /// Holds the id chosen in TurntableRotate until ReceiveAward reads it after the spin. The
    /// starting 2 is replaced on every spin.
    /// </summary>
    private int rewardId = 2;

    private void CallExpressRewardAdBack(RequestCallBackData requestCallBackData)
    {
        // When the server approves, the rewarded video plays, with one callback for when it closes
        // and one for a video that is not ready.
        if (requestCallBackData.result)
        {
            ADManager.Instance.ShowRewardVideo(CloseADCallBack, LoadEXErroCallBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg, null, "");
        }
    }
    /// <summary>
    /// 广告未加载完毕
    /// </summary>
    void LoadEXErroCallBack()
    {
        UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "视频准备中, 请稍等片刻", null, "");
    }
    /// <summary>
    /// 广告关闭回调
    /// </summary>
    private void CloseADCallBack()
    {
        ExpressRewardAdData express = HNSingleton<PersonalInfo>.Instance.ExpressRewardAdDatas;
        // Checks the watched ad with the server using the code held in ExpressRewardAdDatas. The
        // spin only starts from CallCheckADBack.
        ClientNET.Instance.RequestCheckAD(express.code, CallCheckADBack);
    }

    private void CallCheckADBack(RequestCallBackData requestCallBackData)
    {
        if (requestCallBackData.result)
        {
            // The RollExp experience bonus is granted only when that constant is configured. The
            // wheel spins either way once the check passes.
            if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "RollExp")!=null)
            {
                UIToolsTip.Instance.AddPlayerExp(HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "RollExp").value1);
            }
            TurntableRotate();
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg, null, "");
        }
    }
    /// <summary>
    /// 转盘开始旋转
    /// </summary>
    public void TurntableRotate()
    {
        Debug.Log("视屏播放完毕，转盘开始旋转");

        // Close stays disabled until RotateComplete, so the panel cannot be hidden mid-spin. The
        // chance is spent before the reward is drawn.
        CloseBtn.interactable = false;
        UIToolsTip.LessString(1, ref HNSingleton<PersonalInfo>.Instance.PrizeWheelCount);
        promptText.text = "剩余次数:" + UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.PrizeWheelCount).ToString();
        rewardId = GetRewardId();
        Dictionary<string, object> data = new Dictionary<string, object>();
        // The payload is 10 minus the remaining count; for example, 7 left after this spin sends
        // 3.
        data.Add("isWithdrawSuccess", 10 - UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.PrizeWheelCount));
        BuriedPointCtl.SendTackEvent("draw_view", data);
        Dictionary<string, object> typeData = new Dictionary<string, object>();
        typeData.Add("isWithdrawSuccess", rewardId);
        BuriedPointCtl.SendTackEvent("draw_type", typeData);
        StartRotate(GetRotateAngle(rewardId));
    }
    private float GetRotateAngle(int value)
    {
        // Returns the negative angle of slot value - 1. With 8 prizes, id 3 gives -45 * 2 = -90.
        float offset = 360f / HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Count;

        return -offset * (value - 1);
    }
    private void StartRotate(float endAngle)
    {
        float speedTime = 3f;//转盘启动的的速度(秒)
        int circle = 5;
        // The target z is -(endAngle + 1800). For id 3 that is 90 - 1800 = -1710. Slot 2 sits at
        // -90 inside the parent, so it ends at -1800, a whole number of turns, which is where slot
        // 0 began. FastBeyond360 keeps the five extra turns in the tween instead of taking the
        // shortest path.
        RotatePartent.DORotate(new Vector3(0, 0, -(endAngle + 360 * circle)), speedTime, RotateMode.FastBeyond360);
        // ReceiveAward fires just after the 3-second tween ends, and RotateComplete re-enables
        // Close a little later. Both read state that must not change before they run.
        Invoke("ReceiveAward", 3.1f);
        Invoke("RotateComplete", 4f);
    }
    /// <summary>
    /// 转盘旋转完毕
    /// </summary>
    private void RotateComplete()
    {
        Debug.Log("转盘旋转完毕");

        // Adds one finished spin to LuckPrizeWheelCount, which is kept apart from the
        // remaining-spins counter.
        UIToolsTip.AddString(1, ref HNSingleton<PersonalInfo>.Instance.LuckPrizeWheelCount);
        CloseBtn.interactable = true;
    }
    /// <summary>
    /// 接受奖励
    /// </summary>
    private void ReceiveAward()
    {
        // Ids 1 and 5 open the prop panel with the config fnum. Ids 2, 3, 6 and 7 grant 2 to 5
        // shards, because the int Range excludes 6, and refresh the bars through UpdateShard. Ids
        // 4 and 8 open a red envelope offering fnum and twice fnum. Any other id gives nothing.
        // The config lookups expect an entry whose id equals rewardId.
        switch (rewardId)
        {
            case 1:
            case 5:
                GetRotatePropPanel.Instance.Open(rewardId, HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == rewardId).fnum);

                break;
            case 2:
            case 3:
            case 6:
            case 7:
                GetLotteryShardPanel.Instance.Show(rewardId, UnityEngine.Random.Range(2, 6), UpdateShard);
                break;
            case 4:
            case 8:
                HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.Lucky_draw_packet;
                ReceiveRedEnvelopePanel.Instance.SetInfo("抽奖红包", HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == rewardId).fnum, HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList.Find(d => d.id == rewardId).fnum * 2);
                break;

        }
    }
    /// <summary>
    /// 更新碎片数据
    /// </summary>
    private void UpdateShard()
    {
        for (int i = 0; i < JinduImg.Count; i++)
        {
            // Bar i shows PrizeWheelSaveDatas[i] by position, so that list needs at least four
            // entries. The float cast avoids integer division; for example, 3 of 10 fills 0.3 and
            // reads 3/10.
            JinduImg[i].fillAmount = (float)HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas[i].CurCount / HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas[i].MaxCount;
            jinduText[i].text = $"{HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas[i].CurCount}/{HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas[i].MaxCount}";
        }
    }

    #endregion
    #endregion
}
