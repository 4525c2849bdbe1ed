/*
 * Runs the online-time red packet panel: the Instance getter loads the panel prefab under the game
 * canvas on first use, stretches it to fill its anchors, attaches this component and SignPanel,
 * and leaves it hidden until Open is called. Awake looks up the four reward marks and wires the
 * buttons, and Start fills their amounts and times from gameConfig.OnlineRedList. Each frame,
 * Update reads the shared OnlineReceiveList states (0 pending, 1 claimable, 2 claimed) to drive
 * the receive button, the mark texts and the progress bar from OnlineController. A click marks the
 * first claimable entry as claimed and opens ReceiveRedEnvelopePanel.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlinePanel : MonoBehaviour
{
    //单例
    private static OnlinePanel instance;
    public static OnlinePanel Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/SinginPanel", GameController.instance.UICanvas.transform);
                go.transform.localScale = Vector3.one;
                // Zero offsets put the rect's edges exactly on its anchors, so the loaded panel is
                // not left with the prefab's own margins.
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = go.AddComponent<OnlinePanel>();
                go.AddComponent<SignPanel>();
                // Because the object starts inactive, Unity runs Start, and so InitOnline, only
                // when the panel is first shown.
                go.gameObject.SetActive(false);
            }
            return instance;
        }
    }

    //组件
    Button ReceiveBtn;
    Image TimeBar;
    List<Text> MarkGoldTxtList;
    List<Text> TimeTxtList;
    Text TimeShowTxt;
    Button closeBtn;
    private List<Image> redImg;
    private List<Image> maskImg;

    void Awake()
    {
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        Find();
    }

    void Start()
    {
        InitOnline();
        UpdateShowIcon();
    }

    //查找组件
    void Find()
    {
        ReceiveBtn = transform.Find("Bg/OnlineRed/ReceiveBtn").GetComponent<Button>();
        ReceiveBtn.onClick.AddListener(OnClickReceiveBtn);
        TimeBar = transform.Find("Bg/OnlineRed/TimeBg/TimeBar").GetComponent<Image>();
        TimeShowTxt = ReceiveBtn.transform.GetChild(0).GetComponent<Text>();

        //奖励
        if (MarkGoldTxtList == null)
        {
            MarkGoldTxtList = new List<Text>();
        }
        if (TimeTxtList == null)
        {
            TimeTxtList = new List<Text>();
        }

        // Marks are named Mark1 to Mark4, so list index i matches Mark{i+1} and the entry at the
        // same index in OnlineReceiveList.
        for (int i = 0; i < 4; i++)
        {
            Text goldTxt = transform.Find(string.Format("Bg/OnlineRed/TimeBg/Mark{0}/GoldTxt", i + 1)).GetComponent<Text>();
            MarkGoldTxtList.Add(goldTxt);
            Text timeTxt = transform.Find(string.Format("Bg/OnlineRed/TimeBg/Mark{0}/TimeTxt", i + 1)).GetComponent<Text>();
            TimeTxtList.Add(timeTxt);
        }

        //关闭
        closeBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
        });
        redImg = new List<Image>();
        for (int i = 0; i < 4; i++)
        {
            // These starting sprites are replaced by UpdateShowIcon, which Start calls straight
            // after InitOnline.
            Image img = transform.Find(string.Format("Bg/OnlineRed/TimeBg/Mark{0}/Image", i + 1)).GetComponent<Image>();
            redImg.Add(img);
            img.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Red_Light");
        }
        maskImg = new List<Image>();
        for (int i = 0; i < 4; i++)
        {
            Image img = transform.Find(string.Format("Bg/OnlineRed/TimeBg/Mark{0}", i + 1)).GetComponent<Image>();
            maskImg.Add(img);
            img.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Signin_Back");
        }
    }

    //更新图标
    public void UpdateShowIcon()
    {
        // Returns early if Find has not yet filled the image lists.
        if (redImg == null) return;
        // Indexes redImg and maskImg by list position, so OnlineReceiveList can hold no more than
        // the four marks.
        for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Count; i++)
        {
            // Only claimable entries get the lit sprites; pending and claimed entries share the
            // dimmed ones.
            if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[i].isReceive == 1)
            {
                redImg[i].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Red_Light");
                maskImg[i].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Signin_Light");
            }
            else
            {
                redImg[i].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Red_Back");
                maskImg[i].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Signin_Back");
            }
        }
    }

    //点击领取按钮
    private void OnClickReceiveBtn()
    {
        // Acts on the first claimable entry only; with several ready, each click claims one more.
        if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Find(data => data.isReceive == 1) != null)
        {
            OnlineReceiveData onlineReceiveData = HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Find(data => data.isReceive == 1);
            //埋点
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("sign_onLineReceive_clickType", onlineReceiveData.id.ToString());
            BuriedPointCtl.SendTackEvent("sign_onLineReceive_click", dict);

            // Setting state 2 before the reward panel opens means the next Update no longer sees
            // this entry as claimable, so a second click cannot claim it again.
            HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Find(data => data.isReceive == 1).isReceive = 2;
            HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.Onlinepack;
            // The entry's id indexes OnlineRedList, so ids must be valid list positions. With
            // OnlineRed 100 and OnlineAddition 50, the panel receives 100 and 150.
            ReceiveRedEnvelopePanel.Instance.SetInfo("在线红包", HNSingleton<PersonalInfo>.Instance.gameConfig.OnlineRedList[onlineReceiveData.id].OnlineRed, 
                HNSingleton<PersonalInfo>.Instance.gameConfig.OnlineRedList[onlineReceiveData.id].OnlineRed + 
                HNSingleton<PersonalInfo>.Instance.gameConfig.OnlineRedList[onlineReceiveData.id].OnlineAddition, null);

            //刷新图标
            UpdateShowIcon();
            //刷新道具
            UIToolsTip.Instance.UpdateGameData();
        }
    }

    //在线红包初始化
    void InitOnline()
    {
        List<OnlineRedData> onlineRedList = HNSingleton<PersonalInfo>.Instance.gameConfig.OnlineRedList;
        // With no config loaded, the mark texts keep their prefab values.
        if (onlineRedList == null) return;
        // Reads one config entry per mark, so OnlineRedList needs at least four entries.
        for (int i = 0; i < MarkGoldTxtList.Count; i++)
        {
            MarkGoldTxtList[i].text = onlineRedList[i].OnlineRed.ToString();
            // Integer division drops seconds: 300 shows as 5分钟, 90 shows as 1分钟.
            TimeTxtList[i].text = (onlineRedList[i].OnlineTime / 60) + "分钟";
        }
        TimeShowTxt.text = "";
        // The button starts blank and disabled; Update sets its real state on the first frame.
        ReceiveBtn.interactable = false;
    }

    //更新文字状态
    void UpdateText()
    {
        for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Count; i++)
        {
            if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[i].isReceive == 0)
            {
                // Float division keeps fractions, so 90 seconds shows as 1.5分钟. This text replaces
                // the InitOnline text on every frame.
                TimeTxtList[i].text = (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[i].MaxOnlineTime / 60f) + "分钟";
            }
            else if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[i].isReceive == 1)
            {
                TimeTxtList[i].text = "可领取";
            }
            else
            {
                TimeTxtList[i].text = "已领取";
            }
        }
    }

    //更新时间进度条
    void UpdateTimeBar()
    {
        TimeBar.fillAmount = OnlineController.Instance.GetTimeBar();
    }

    /// <summary>
    /// The order of checks sets priority: any claimable entry enables the button, otherwise any
    /// pending entry shows the running time, otherwise the button is hidden.
    /// </summary>
    void Update()
    {
        if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Find(data => data.isReceive == 1) != null)
        {
            ReceiveBtn.gameObject.SetActive(true);
            TimeShowTxt.text = "领取";
            ReceiveBtn.interactable = true;
        }
        else if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Find(data => data.isReceive == 0) != null)
        {//如果当前时间点未完成
            ReceiveBtn.gameObject.SetActive(true);
            TimeShowTxt.text = OnlineController.Instance.GetCurOnlineTime();
            ReceiveBtn.interactable = false;
        }
        else
        {//如果数据中未完成数据全部为0
            ReceiveBtn.gameObject.SetActive(false);
        }
        UpdateText();
        UpdateTimeBar();
    }

    /// <summary>
    /// Shows the banner ad, reveals the panel and passes its transform to UIToolsTip.
    /// </summary>
    public void Open()
    {
        ADManager.Instance.ShowBanner();
        this.gameObject.SetActive(true);
        UIToolsTip.Instance.OpenWindows(transform);
    }
}
