/*
 * Shows a red envelope reward with two choices. SetInfo fills in the amount and stores two
 * callbacks. The plain receive button appears only after a delay, and it runs the first callback
 * before hiding the panel. The double button runs a chain of server and ad calls: it requests an
 * ad slot, plays a reward video, verifies the ad code, then updates the player's red balance with
 * the stored amount. Only after that last success does it play the effects, run the second
 * callback and close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RedPackOkPanel : MonoBehaviour
{
	private static RedPackOkPanel instance;

	private Text txt_Title;

	private Text txt_RedEnvelope;

	private Button btn_DoubleReceive;

	private Text txt_DoubleReceive;

	private Button btn_Receive;

	/// <summary>
	/// Seconds before btn_Receive appears; 3 unless the ButtonDelay constant overrides it in Awake.
	/// </summary>
	private float timer = 3f;

	private int LastOnClickTime;

	/// <summary>
	/// Seconds since the panel was last enabled, compared with timer in Update.
	/// </summary>
	private float curTime;

	/// <summary>
	/// Holds the amount as written by UIToolsTip.SetString; it is read back with
	/// UIToolsTip.GetString when the balance update is sent.
	/// </summary>
	private string _redEnvelopeNum = "";

	private System.Action redEnvelopeCallback;

	private System.Action doubleReceiveCallback;

	public static RedPackOkPanel Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UI/RedPackOkPanel", GameController.instance.UICanvas.transform);
				obj.transform.localScale = Vector3.one;
				obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
				obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
				instance = obj.AddComponent<RedPackOkPanel>();
			}
			return instance;
		}
	}

	private void Init()
	{
		txt_Title = transform.Find("Bg/RedEnvelopeVessel/txt_Title").GetComponent<Text>();
		txt_RedEnvelope = transform.Find("Bg/RedEnvelopeVessel/RedEnvelopeImg/Text").GetComponent<Text>();
		btn_DoubleReceive = transform.Find("Bg/RedEnvelopeVessel/btn_DoubleReceive").GetComponent<Button>();
		txt_DoubleReceive = transform.Find("Bg/RedEnvelopeVessel/btn_DoubleReceive/Text").GetComponent<Text>();
		btn_Receive = transform.Find("Bg/RedEnvelopeVessel/btn_Receive").GetComponent<Button>();
	}

	private void OnEnable()
	{
		// Awake runs Init before OnEnable, so btn_Receive is already found here; each showing
		// restarts the delay with the button hidden.
		btn_Receive.gameObject.SetActive(false);
		curTime = 0f;
	}

	private void Awake()
	{
		Init();
		timer = 3f;
		if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(t => t.constant == "ButtonDelay") != null)
		{
			// ButtonDelay's value1 is scaled by 0.001, so a value1 of 2000 gives a 2 second delay.
			timer = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(t => t.constant == "ButtonDelay").value1 * 0.001f;
		}
	}

	private void Start()
	{
		btn_DoubleReceive.onClick.AddListener(OnDoubleReceiveClick);
		btn_Receive.onClick.AddListener(OnReceiveClick);
	}

	private void Update()
	{
		// Once curTime reaches timer, the button is shown again every frame until the panel is
		// disabled.
		if (curTime < timer)
		{
			curTime += Time.deltaTime;
		}
		else
		{
			btn_Receive.gameObject.SetActive(true);
		}
	}

	public void SetInfo(string titleStr, int redEnvelopeNum, System.Action _redEnvelopeCallback, System.Action _doubleReceiveCallback)
	{
		UIToolsTip.Instance.ShowIntersitialAndNative(PanelType.MainOnlinePack);
		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		txt_Title.text = titleStr;
		txt_RedEnvelope.text = redEnvelopeNum.ToString();
		// The same amount goes to both texts and, through _redEnvelopeNum, to the balance update
		// after the ad.
		txt_DoubleReceive.text = $"领取{redEnvelopeNum}红包币";
		redEnvelopeCallback = _redEnvelopeCallback;
		doubleReceiveCallback = _doubleReceiveCallback;
		UIToolsTip.SetString(redEnvelopeNum, out _redEnvelopeNum);
	}

	private void OnDoubleReceiveClick()
	{
		// LastOnClickTime is shared by both buttons, so a click on either blocks the other until
		// GetNowTimeInt has advanced by one.
		if (TimeManager.GetNowTimeInt() - LastOnClickTime >= 1)
		{
			LastOnClickTime = TimeManager.GetNowTimeInt();
			HNSingleton<PersonalInfo>.Instance.adType = AdType.OnlineTimeRedpackAd;
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("hongbao_type", HNSingleton<PersonalInfo>.Instance.adType.ToString());
			dictionary.Add("hongbao_manageType", "AD");
			BuriedPointCtl.SendTackEvent("hongbaoReceive", dictionary);
			Debug.Log("adType" + HNSingleton<PersonalInfo>.Instance.adType.ToString());
			Debug.Log("PersonalInfo.Instance.adType" + HNSingleton<PersonalInfo>.Instance.adType);
			Debug.Log("OnDoubleReceiveClick");
			Debug.Log("PersonalInfo.Instance.adType =" + HNSingleton<PersonalInfo>.Instance.adType);
			ClientNET.Instance.RequestExpressRewardAd(HNSingleton<PersonalInfo>.Instance.adType, 0, CallExpressRewardAdBack);
		}
	}

	private void CallExpressRewardAdBack(RequestCallBackData requestCallBackData)
	{
		if (requestCallBackData.result)
		{
			// On success the reward video plays; closing it triggers the ad check, and a load
			// failure only shows a wait message.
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

	private void CloseADCallBack()
	{
		ExpressRewardAdData expressRewardAdDatas = HNSingleton<PersonalInfo>.Instance.ExpressRewardAdDatas;
		// The check sends the code held in PersonalInfo.ExpressRewardAdDatas.
		ClientNET.Instance.RequestCheckAD(expressRewardAdDatas.code, CallCheckADBack);
	}

	private void CallCheckADBack(RequestCallBackData requestCallBackData)
	{
		if (requestCallBackData.result)
		{
			ClientNET.Instance.UpdatePlayerRedRequest(UIToolsTip.GetString(ref _redEnvelopeNum), CallUpdatePlayerRed);
		}
		else
		{
			UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg);
		}
	}

	private void OnReceiveClick()
	{
		if (TimeManager.GetNowTimeInt() - LastOnClickTime >= 1)
		{
			LastOnClickTime = TimeManager.GetNowTimeInt();
			redEnvelopeCallback?.Invoke();
			ADManager.Instance.CleanNativeView();
			gameObject.SetActive(false);
		}
	}

	private void CallUpdatePlayerRed(RequestCallBackData request)
	{
		if (request.result)
		{
			AudioManager.instance.PlayOneShotClip("Reward");
			if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "ClamExp") != null)
			{
				UIToolsTip.Instance.AddPlayerExp(HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "ClamExp").value1);
			}
			if (HNSingleton<PersonalInfo>.Instance.ShokIsOn)
			{
				LanberelPlugins.Social.PlayVibration();
			}
			doubleReceiveCallback?.Invoke();
			// Ten bags fly from the double button to the gold icon, 0.1 s apart.
			RedBagMoveAnim.Instance.OnMove(btn_DoubleReceive.transform.position, UIManager.Instance.GoldImg.position, 10);
			UIManager.Instance.UpdateBagRedText();
			ADManager.Instance.CleanNativeView();
			gameObject.SetActive(false);
		}
		else
		{
			UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, request.msg);
		}
	}
}
