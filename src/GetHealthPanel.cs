/*
 * Shows a panel that offers health for watching a rewarded ad. The singleton is created on first
 * use and loads its prefab under the UI canvas. Open fills the prompt with the configured amount,
 * and a three-second countdown in Update reveals the close and decline buttons. The ad path goes
 * OnClickDoubleClaim, then a server ad request, the rewarded video and a server check of the ad
 * code, and ends in CallCheckADBack, which adds the health, caps it at the configured ceiling and
 * hides the panel. Declining or closing only hides the panel and grants nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GetHealthPanel : MonoBehaviour
{
    private static GetHealthPanel instance;

    /// <summary>
    /// Loads the prefab only on first access, and zeroing both offsets makes its rect match its
    /// anchors. AddComponent runs Awake, so Find has wired the buttons before OnEnable touches
    /// them.
    /// </summary>
    public static GetHealthPanel Instance
    {
        get
        {
            if(instance == null)
            {
                GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UI/GetHealthPanel", GameController.instance.UICanvas.transform);
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = obj.AddComponent<GetHealthPanel>();
            }
            return instance;
        }
    }
    private Button SingleClaim;
    private Button DoubleClaim;
    private Button CloseBtn;
    private Text PromptTxt;

    private float timer;

    private bool isFind;

    //避免重复点击 1.5秒内不能二次点击
    private int lastTime;

    /// <summary>
    /// Health granted by one ad, read again from the HealthADReply constant each time Open runs.
    /// </summary>
    private int hp;
    public void Awake()
    {
        Find();
    }
    private void OnEnable()
    {
        // Each time the panel becomes visible, the ways out are hidden and the three-second
        // countdown restarts.
        SingleClaim.gameObject.SetActive(false);
        CloseBtn.gameObject.SetActive(false);
        timer = 3;
    }
    private void Update()
    {
        if (timer < 0)
            return;
        timer -= Time.deltaTime;
        if(timer < 0)
        {
            // -1 marks the countdown as finished, so later frames return early and the buttons are
            // shown only once.
            timer = -1;
            SingleClaim.gameObject.SetActive(true);
            CloseBtn.gameObject.SetActive(true);
        }
    }
    public void Open()
    {
        UIToolsTip.Instance.ShowIntersitialAndNative(PanelType.Getphysical);
        ADManager.Instance.ShowBanner();
        gameObject.SetActive(true);

        hp = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "HealthADReply").value1;
        PromptTxt.text = string.Format("观看广告获得{0}点体力", hp);
    }
    private void Find()
    {
        if (isFind)
            return;
        // The guard keeps the listeners from being added twice.
        isFind = true;
        SingleClaim = transform.Find("Bg/SingleClaim").GetComponent<Button>();
        DoubleClaim = transform.Find("Bg/DoubleClaim").GetComponent<Button>();
        PromptTxt = transform.Find("Bg/PromptTxt").GetComponent<Text>();
        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();

        SingleClaim.onClick.AddListener(OnClickSingleClaim);
        DoubleClaim.onClick.AddListener(OnClickDoubleClaim);
        // The close button shares the decline handler, so closing also grants nothing.
        CloseBtn.onClick.AddListener(OnClickSingleClaim);
    }
    private void OnClickSingleClaim()
    {
        // Both times are whole numbers, so the 1.5 limit rejects a click whose time is 0 or 1
        // after the last accepted one.
        if (TimeManager.GetNowTimeInt() - lastTime < 1.5f)
            return;
        lastTime = TimeManager.GetNowTimeInt();
        ADManager.Instance.CleanNativeView();
        this.gameObject.SetActive(false);
    }
    private void OnClickDoubleClaim()
    {
        if (TimeManager.GetNowTimeInt() - lastTime < 1.5f)
            return;
        lastTime = TimeManager.GetNowTimeInt();
        HNSingleton<PersonalInfo>.Instance.adType = AdType.GetHealthAd;
        HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.Getphysical;
        // adType and rewardType are stored on PersonalInfo before the request, and the reply goes
        // to CallExpressRewardAdBack.
        ClientNET.Instance.RequestExpressRewardAd(HNSingleton<PersonalInfo>.Instance.adType, 0, CallExpressRewardAdBack);
    }
    private void CallExpressRewardAdBack(RequestCallBackData requestCallBackData)
    {
        if (requestCallBackData.result)
        {
            // The first callback runs after the video closes and the second runs when the video
            // fails to load.
            ADManager.Instance.ShowRewardVideo(CloseADCallBack, LoadEXErroCallBack);
        }else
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

        ClientNET.Instance.RequestCheckAD(data.code, CallCheckADBack);
    }
    private void CallCheckADBack(RequestCallBackData requestCallBackData)
    {
        if (requestCallBackData.result)
        {
            int ceiling = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(data => data.constant == "HealthCeiling").value1;
            HNSingleton<PersonalInfo>.Instance.CurHealth += hp;
            // Counts the day's ad refills for UIManager.OnClickAddHealth.
            HNSingleton<PersonalInfo>.Instance.HealthADCeiling++;
            // Clamps after adding: with 28 health, 5 per ad and a ceiling of 30, health becomes 33
            // and then 30.
            if(HNSingleton<PersonalInfo>.Instance.CurHealth >= ceiling)
            {
                HNSingleton<PersonalInfo>.Instance.CurHealth = ceiling;
            }
            ADManager.Instance.CleanNativeView();
            UIManager.Instance.UpdateHealthTxt();
            this.gameObject.SetActive(false);
        }else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg, null, "");
        }
    }
}
