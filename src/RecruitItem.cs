/*
 * Drives one row of the invite list: Open stores the row's RecruitData, Find caches the child
 * widgets once and starts loading the player's avatar, and UpdateUI fills the texts and decides
 * whether the row offers sharing or claiming. The share path appends the player's id to the
 * configured share URL, sends it through WeChat and reports the outcome to analytics. The claim
 * path sends a throttled charge-invite request for the row id and, on success, opens the red
 * envelope panel.
 */
using System.Collections.Generic;
using DG.Tweening;
using LanberelPlugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RecruitItem : MonoBehaviour
{
	/// <summary>
	/// Set by Open before Find and UpdateUI run; UpdateUI and the claim callback both read it.
	/// </summary>
	private RecruitData recruitData;

	private Text ClaimTxt;

	private Text PropCountTxt;

	private Text RedTxt;

	private Button ReceiveBtn;

	private Button RecruitBtn;

	private Image PropIcon;

	/// <summary>
	/// Guards Find so the child lookups and the avatar download happen only on the first Open.
	/// </summary>
	private bool isFind;

	/// <summary>
	/// Time of the last accepted claim click, taken from TimeManager.GetNowTimeInt; it starts at 0.
	/// </summary>
	private int lastOnClickTime;

	private Image HeadIcon;

	public void Open(RecruitData data)
	{
		recruitData = data;
		Find();
		UpdateUI();
	}

	private void Find()
	{
		if (!isFind)
		{
			isFind = true;
			ClaimTxt = transform.Find("ClaimTxt").GetComponent<Text>();
			PropCountTxt = transform.Find("RewardTxt/PropIcon/PropCountTxt").GetComponent<Text>();
			PropIcon = transform.Find("RewardTxt/PropIcon").GetComponent<Image>();
			RedTxt = transform.Find("RewardTxt/RedIcon/RedTxt").GetComponent<Text>();
			ReceiveBtn = transform.Find("ReceiveBtn").GetComponent<Button>();
			RecruitBtn = transform.Find("RecruitBtn").GetComponent<Button>();
			HeadIcon = transform.Find("HeadMask/HeadIcon").GetComponent<Image>();
			StartCoroutine(UIToolsTip.Instance.GetImage(HNSingleton<PersonalInfo>.Instance.Avatar, HeadIcon));
		}
	}

	private void UpdateUI()
	{
		ClaimTxt.text = recruitData.notes;
		PropCountTxt.text = recruitData.number.ToString();
		RedTxt.text = recruitData.value1.ToString();
		if (recruitData.rewardType == 0)
		{
			PropIcon.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/PrizeWheel/type_5");
		}
		else
		{
			PropIcon.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/PrizeWheel/type_1");
		}
		// A missing or empty group_invite_done means no completed invite yet, so only the share button is
		// shown. Only the first entry's status is read, and a status of 0 leaves the claim button
		// visible but disabled.
		if (recruitData.group_invite_done == null || recruitData.group_invite_done.Count < 1)
		{
			RecruitBtn.gameObject.SetActive(true);
			RecruitBtn.onClick.AddListener(OnClickRecruit);
			ReceiveBtn.gameObject.SetActive(false);
			return;
		}
		RecruitBtn.gameObject.SetActive(false);
		ReceiveBtn.gameObject.SetActive(true);
		if (recruitData.group_invite_done[0].status == 0)
		{
			ReceiveBtn.interactable = false;
		}
		else
		{
			ReceiveBtn.onClick.AddListener(OnClickReceive);
		}
	}

	private void OnClickRecruit()
	{
		// With no share URL configured the click does nothing, not even the analytics event. The
		// URL gets an invitorid query parameter carrying the player's UserID.
		if (!string.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.curVersionData.GameVersion.share_url))
		{
			string shareUrl = HNSingleton<PersonalInfo>.Instance.curVersionData.GameVersion.share_url + "?invitorid=" + HNSingleton<PersonalInfo>.Instance.UserID;
			Debug.Log("分享地址" + shareUrl);
			LanberelPlugins.Social.DirectShare(Platform.WEIXIN, "全民消除王邀你来拿红包哦!!", "", "全民消除王", shareUrl, WXShareCallback);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("game_shareType", "WEIXIN");
			BuriedPointCtl.SendTackEvent("game_share", dictionary);
		}
	}

	private void WXShareCallback(string code, string msg)
	{
		Debug.Log("WXShareCallback.");
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// A non-empty code counts as success and is shown in the dialog; a null or empty code
		// counts as failure.
		if (code != null && code.Length > 0)
		{
			UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "分享成功!" + code);
			dictionary.Add("isShareSuccess", "Yes");
		}
		else
		{
			UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "分享失败!");
			dictionary.Add("isShareSuccess", "No");
		}
		BuriedPointCtl.SendTackEvent("game_share", dictionary);
	}

	private void OnClickReceive()
	{
		// Clicks closer together than one unit of GetNowTimeInt are dropped, so a fast double tap
		// sends only one request.
		if (TimeManager.GetNowTimeInt() - lastOnClickTime >= 1)
		{
			lastOnClickTime = TimeManager.GetNowTimeInt();
			ClientNET.Instance.RequestChargeInvite(recruitData.id, CallChargeInviteBack);
		}
	}

	private void CallChargeInviteBack(RequestCallBackData requestCallBackData)
	{
		if (requestCallBackData.result)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("invite_num", recruitData.id.ToString());
			BuriedPointCtl.SendTackEvent("invite_view", dictionary);
			// Opens the reward panel with value1 and its double, so a value1 of 50 gives 50 and
			// 100.
			ReceiveRedEnvelopePanel.Instance.SetInfo("邀请红包", recruitData.value1, recruitData.value1 * 2);
		}
	}
}
