/*
 * Grants a lottery prop: id 1 adds to RefreshPropCount and any other id adds to RotatePropCount.
 * Open stores the id and count and sets the prompt, and enabling the panel hides the decline
 * button until a 1.5-second countdown in Update ends. Declining logs a give-up event and grants
 * the plain count. The ad button goes through a server ad request, the rewarded video and a server
 * check before GetProp grants twice the count. Both paths clear the native ad view and hide the
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class GetRotatePropPanel : MonoBehaviour
{
    private static GetRotatePropPanel instance;

    /// <summary>
    /// Loads UI/GetRotateProp under the UI canvas only once. AddComponent runs Awake, so Find has
    /// set the buttons before OnEnable uses them.
    /// </summary>
    public static GetRotatePropPanel Instance
    {
        get
        {
            if(instance == null)
            {
                GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UI/GetRotateProp", GameController.instance.UICanvas.transform);
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = obj.AddComponent<GetRotatePropPanel>();
            }
            return instance;
        }
    }

    private Button SingleClaim;
    private Button DoubleClaim;
    private Image ItemIcon;
    private Text PromptTxt;
    private Text numText;

    private bool isFind;

    private float timer = 1.5f;

    /// <summary>
    /// Stays -1 until Open runs, and any id other than 1 goes to the rotate prop.
    /// </summary>
    private int itemId = -1;
    //数量
    private int ItemCount;

    //避免重复点击 1秒内不能二次点击
    private int lastTime;
    public void Awake()
    {
        Find();
    }
    private void OnEnable()
    {
        // Runs on every SetActive(true), including the one in Open, so each opening restarts the
        // delay.
        SingleClaim.gameObject.SetActive(false);
        timer = 1.5f;
    }
    private void Update()
    {
        if (timer < 0)
            return;
        timer -= Time.deltaTime;
        if(timer < 0)
        {
            // -1 marks the countdown as done, so the button is shown only once.
            timer = -1;
            SingleClaim.gameObject.SetActive(true);
        }
    }
    public void Open(int id, int count)
    {
        ADManager.Instance.ShowBanner();
        gameObject.SetActive(true);
        UIToolsTip.Instance.ShowIntersitialAndNative(PanelType.Lucky_draw_props);

        numText.text = string.Format("x{0}", count);
        itemId = id;
        ItemCount = count;
        if(id == 1)
        {
            PromptTxt.text = "使用后立刻刷新三个方块";
        }
        else
        {
            PromptTxt.text = "使用后可旋转指定方块";
        }
    }
    private void Find()
    {
        if (isFind)
            return;
        isFind = true;
        SingleClaim = transform.Find("Bg/SingleClaim").GetComponent<Button>();
        DoubleClaim = transform.Find("Bg/DoubleClaim").GetComponent<Button>();
        PromptTxt = transform.Find("Bg/PromptTxt").GetComponent<Text>();
        numText = transform.Find("Bg/Num").GetComponent<Text>();
        ItemIcon = transform.Find("Bg/Icon").GetComponent<Image>();

        SingleClaim.onClick.AddListener(OnClickSingleClaim);
        DoubleClaim.onClick.AddListener(OnClickDoubleClaim);
    }
    private void OnClickSingleClaim()
    {
        AudioManager.instance.PlayOneShotClip("Reward");
        Dictionary<string,object> paramsDic = new Dictionary<string, object>();
        // Sent with an empty parameter dictionary.
        BuriedPointCtl.SendTackEvent("Giveup_Lucky_draw_props", paramsDic);
        if(itemId == 1)
        {
            // The decline path has no click guard and grants ItemCount once, for example 3 props.
            HNSingleton<PersonalInfo>.Instance.RefreshPropCount += ItemCount;
        }else
        {
            HNSingleton<PersonalInfo>.Instance.RotatePropCount += ItemCount;
        }
        ADManager.Instance.CleanNativeView();   
        this.gameObject.SetActive(false);
    }
    private void OnClickDoubleClaim()
    {
        // The times are whole numbers, so a click is rejected only when its time equals the last
        // accepted one.
        if (TimeManager.GetNowTimeInt() - lastTime < 1)
            return;
        lastTime = TimeManager.GetNowTimeInt();
        HNSingleton<PersonalInfo>.Instance.adType = AdType.LotteryPropGet;
        HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.Lucky_draw_props;
        // The reply goes to CallExpressRewardAdBack, which starts the video on success or shows
        // the server message.
        ClientNET.Instance.RequestExpressRewardAd(HNSingleton<PersonalInfo>.Instance.adType, 0, CallExpressRewardAdBack);
    }
    private void CallExpressRewardAdBack(RequestCallBackData requestCallBackData)
    {
        if (requestCallBackData.result)
        {
            ADManager.Instance.ShowRewardVideo(CloseADCallBack, LoadEXErroCallBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg, null, "");
        }
    }
    private void LoadEXErroCallBack()
    {
        UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "视频准备中, 请稍等片刻", null, "");
    }
    private void CloseADCallBack()
    {
        ExpressRewardAdData data = HNSingleton<PersonalInfo>.Instance.ExpressRewardAdDatas;

        // Confirms the watched ad with the server using the stored code, and only a successful
        // check reaches GetProp.
        ClientNET.Instance.RequestCheckAD(data.code, CallCheckADBack);
    }
    private void CallCheckADBack(RequestCallBackData requestCallBackData)
    {
        if (requestCallBackData.result)
        {
            GetProp();
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg, null, "");
        }
    }
    private void GetProp()
    {
        AudioManager.instance.PlayOneShotClip("Reward");
        if (itemId == 1)
        {
            // The ad reward doubles the count, so 3 props become 6.
            HNSingleton<PersonalInfo>.Instance.RefreshPropCount += ItemCount * 2;
        }
        else
        {
            HNSingleton<PersonalInfo>.Instance.RotatePropCount += ItemCount * 2;
        }
        ADManager.Instance.CleanNativeView();
        this.gameObject.SetActive(false);
    }
}
