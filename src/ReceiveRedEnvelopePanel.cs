/*
 * Shows a red packet reward popup as a lazily created singleton. SetInfo fills the title and
 * amounts and opens the popup; the double-claim button is usable at once, but the plain claim and
 * close buttons appear only after a configurable delay. The double claim runs a chain of
 * callbacks: reward-ad request, rewarded video, ad check, then a red packet update with both
 * stored amounts. The plain claim and the close button send only the base amount. A successful
 * update plays the reward feedback, runs the caller's callback and hides the panel.
 */
using System;
using DRASAZO.CaiChunJiaRedPacket;
using LanberelPlugins.Bean;
using UnityEngine;
using UnityEngine.UI;
public class ReceiveRedEnvelopePanel : MonoBehaviour
{
    /// <summary> 实例 </summary>
    private static ReceiveRedEnvelopePanel instance;
    /// <summary>
    /// On first use this loads the prefab under the UI canvas, stretches it to its parent and adds
    /// this component; Awake runs Init, so the controls are looked up before any other member uses
    /// them.
    /// </summary>
    public static ReceiveRedEnvelopePanel Instance
    {
        get
        {
            if (instance == null)
            {
                //动态创建一个UI父物体;
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/ReceiveRedEnvelopePanel", GameController.instance.UICanvas.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = go.AddComponent<ReceiveRedEnvelopePanel>();
            }
            return instance;
        }
    }

    private Text txt_Title;
    private Text txt_RedEnvelope;
    private Button btn_DoubleReceive;
    private Text txt_DoubleReceive;
    private Button btn_Receive;

    /// <summary>
    /// Shared throttle timestamp for both claim paths, so a click on one blocks the other for one
    /// GetNowTimeInt unit.
    /// </summary>
    private int LastOnClickTime = 0;
    /// <summary>
    /// Time elapsed since the panel was last enabled; Update compares it with timer.
    /// </summary>
    private float curTime = 0;
    private Button close;
    System.Action redEnvelopeCallback;

    /// <summary>
    /// Amounts in the form produced by UIToolsTip.SetString, read back through UIToolsTip.GetString
    /// when a claim is sent.
    /// </summary>
    private string _redEnvelopeNum = "";
    private string _doubleRedEnvelopeNum = "";

    private void Init()
    {
        txt_Title = transform.Find("Bg/RedEnvelopeVessel/txt_Title").GetComponent<Text>();
        txt_RedEnvelope = transform.Find("Bg/RedEnvelopeVessel/RedEnvelopeImg/Text").GetComponent<Text>();
        btn_DoubleReceive = transform.Find("Bg/RedEnvelopeVessel/btn_DoubleReceive").GetComponent<Button>();
        txt_DoubleReceive = transform.Find("Bg/RedEnvelopeVessel/btn_DoubleReceive/Text").GetComponent<Text>();
        btn_Receive = transform.Find("Bg/RedEnvelopeVessel/btn_Receive").GetComponent<Button>();
        close = transform.Find("Bg/RedEnvelopeVessel/CloseBtn").GetComponent<Button>();
    }

    /// <summary>
    /// Each time the panel is shown, the plain claim and close buttons are hidden and the delay
    /// restarts. This relies on Init having run in Awake, which Unity calls before the first
    /// OnEnable.
    /// </summary>
    private void OnEnable()
    {
        btn_Receive.gameObject.SetActive(false);
        close.gameObject.SetActive(false);
        curTime = 0;
    }
    /// <summary>
    /// Delay in seconds before the plain claim and close buttons appear; Awake can replace the
    /// default of 3 with the ButtonDelay constant.
    /// </summary>
    private float timer = 3;
    private void Awake()
    {
        Init();
        timer = 3;
        if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(t => t.constant == "ButtonDelay") != null)
        {
            // value1 is scaled by 0.001, so a ButtonDelay of 2000 gives a 2 second delay.
            timer = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(t => t.constant == "ButtonDelay").value1 * 0.001f;
        }
    }

    private void Start()
    {
        btn_DoubleReceive.onClick.AddListener(OnDoubleReceiveClick);
        btn_Receive.onClick.AddListener(OnReceiveClick);
        close.onClick.AddListener(OnReceiveClick);
    }

    /// <summary>
    /// Once curTime reaches timer it stops counting, and both buttons are activated again every
    /// frame until the panel is disabled.
    /// </summary>
    private void Update()
    {
        if (curTime < timer)
        {
            curTime = curTime + Time.deltaTime;
        }
        else
        {

            btn_Receive.gameObject.SetActive(true);
            close.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Also shows interstitial and native ads for this panel type and brings the panel to the
    /// front. The callback passed here replaces any callback from an earlier call.
    /// </summary>
    public void SetInfo(string titleStr, int redEnvelopeNum, int doubleRedEnvelopeNum, System.Action redEnvelopeCallback = null)
    {
        UIToolsTip.Instance.ShowIntersitialAndNative(PanelType.MainOnlinePack);
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        txt_Title.text = titleStr;
        txt_RedEnvelope.text = redEnvelopeNum.ToString();
        txt_DoubleReceive.text = string.Format("领取{0}红包币", doubleRedEnvelopeNum);
        this.redEnvelopeCallback = redEnvelopeCallback;
        UIToolsTip.SetString(redEnvelopeNum, out _redEnvelopeNum);
        UIToolsTip.SetString(doubleRedEnvelopeNum, out _doubleRedEnvelopeNum);
    }

    private void OnDoubleReceiveClick()
    {
        if (TimeManager.GetNowTimeInt() - LastOnClickTime < 1)
        {
            return;
        }
        LastOnClickTime = TimeManager.GetNowTimeInt();

        // The ad type is stored on PersonalInfo before the request, and the same value labels the
        // tracking event.
        HNSingleton<PersonalInfo>.Instance.adType = AdType.SignsRedpackAd;

        BuriedPointCtl.SendTackEvent("hongbaoReceive", new System.Collections.Generic.Dictionary<string, object>()
        {
           { "hongbao_type", HNSingleton<PersonalInfo>.Instance.adType.ToString()},
           { "hongbao_manageType","AD"}

        });

        ClientNET.Instance.RequestExpressRewardAd(HNSingleton<PersonalInfo>.Instance.adType, 0, CallExpressRewardAdBack);
    }

    /// <summary>
    /// The server must approve before the rewarded video plays; a refusal shows the server message
    /// and ends the chain.
    /// </summary>
    private void CallExpressRewardAdBack(RequestCallBackData requestCallBackData)
    {

        if (requestCallBackData.result)
        {
            ADManager.Instance.ShowRewardVideo(CloseADCallBack, LoadEXErroCallBack);

        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg);
        }
    }

    private void LoadEXErroCallBack()
    {
        UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "视频准备中, 请稍等片刻");
    }

    //关闭广告
    private void CloseADCallBack()
    {
        // Uses the code held in ExpressRewardAdDatas so the server can confirm the ad view before
        // anything is credited.
        ExpressRewardAdData expressRewardAd = HNSingleton<PersonalInfo>.Instance.ExpressRewardAdDatas;
        ClientNET.Instance.RequestCheckAD(expressRewardAd.code, CallCheckADBack);
    }

    private void CallCheckADBack(RequestCallBackData requestCallBackData)
    {
        if (requestCallBackData.result)
        {
            // The double claim sends the base and double amounts together in a single update
            // request.
            ClientNET.Instance.UpdatePlayerRedRequest(UIToolsTip.GetString(ref _redEnvelopeNum) + UIToolsTip.GetString(ref _doubleRedEnvelopeNum), CallUpdatePlayerRed);
        }
        else
        {
           UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg);
        }
    }

    /// <summary>
    /// Both the claim and the close button use this handler, so closing the popup still credits the
    /// base amount.
    /// </summary>
    private void OnReceiveClick()
    {
        if (TimeManager.GetNowTimeInt() - LastOnClickTime < 1)
        {
            return;
        }
        LastOnClickTime = TimeManager.GetNowTimeInt();
        ClientNET.Instance.UpdatePlayerRedRequest(UIToolsTip.GetString(ref _redEnvelopeNum), CallUpdatePlayerRed);
    }

    private void CallUpdatePlayerRed(RequestCallBackData request)
    {
        if (request.result)
        {
            AudioManager.instance.PlayOneShotClip("Reward");
            // Experience is added only when a ClamExp constant exists, using its value1.
            if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "ClamExp") != null)
            {
                UIToolsTip.Instance.AddPlayerExp(HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "ClamExp").value1);
            }
            if (HNSingleton<PersonalInfo>.Instance.ShokIsOn)
            {
                LanberelPlugins.Social.PlayVibration();
            }
            // The animation starts from the double-claim button whichever path made the claim, and
            // moves toward the gold icon with 10 passed to OnMove.
            RedBagMoveAnim.Instance.OnMove(btn_DoubleReceive.transform.position, UIManager.Instance.GoldImg.transform.position, 10);
            redEnvelopeCallback?.Invoke();
            UIManager.Instance.UpdateBagRedText();
            ADManager.Instance.CleanNativeView();
            // Hiding the panel means the next SetInfo re-enables it, and OnEnable then resets the
            // delay.
            this.gameObject.SetActive(false);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, request.msg);
        }
    }
}
