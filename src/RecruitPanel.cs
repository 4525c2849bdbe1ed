/*
 * Shows the invite list panel. The Instance property creates it on first use from the
 * UI/RecruitPanel prefab under the UI canvas. Open clears the main-panel flag, activates the panel
 * and rebuilds one RecruitItem row per entry in PersonalInfo.RecruitDatas, and Close sets the flag
 * back and hides it. The top button shares the same WeChat invite link as each row's share button.
 */
using System.Collections.Generic;
using DG.Tweening;
using LanberelPlugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RecruitPanel : MonoBehaviour
{
	private static RecruitPanel instance;

	private Button CloseBtn;

	private Transform RecruitTra;

	private bool isFind;

	private Button RecruitBtn;

	public static RecruitPanel Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UI/RecruitPanel", GameController.instance.UICanvas.transform);
				obj.transform.localScale = Vector3.one;
				// Zeroing both offsets makes the panel's rect match its anchors.
				obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
				obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
				instance = obj.AddComponent<RecruitPanel>();
			}
			return instance;
		}
	}

	public void Open()
	{
		HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
		gameObject.SetActive(true);
		Find();
		Load();
	}

	private void Find()
	{
		// Child lookups and listener registration run once, so reopening the panel does not stack
		// click handlers.
		if (!isFind)
		{
			isFind = true;
			CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
			CloseBtn.onClick.AddListener(Close);
			RecruitTra = transform.Find("Bg/Bottom/Viewport/Content");
			RecruitBtn = transform.Find("Bg/Top/RecruitBtn").GetComponent<Button>();
			RecruitBtn.onClick.AddListener(OnClickRecruitBtn);
		}
	}

	private void OnClickRecruitBtn()
	{
		Debug.Log("点击分享按钮");
		Debug.Log(HNSingleton<PersonalInfo>.Instance.curVersionData.GameVersion.share_url);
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

	private void Load()
	{
		// Object.Destroy is deferred to the end of the frame, so childCount stays the same during
		// this loop and every old row is reached; the old rows remain until then, next to the new
		// ones.
		if (RecruitTra.childCount > 0)
		{
			for (int i = 0; i < RecruitTra.childCount; i++)
			{
				Object.Destroy(RecruitTra.GetChild(i).gameObject);
			}
		}
		// Each entry gets a fresh prefab instance, with its scale reset to one and a RecruitItem
		// added and opened on that entry.
		for (int j = 0; j < HNSingleton<PersonalInfo>.Instance.RecruitDatas.Count; j++)
		{
			Transform row = HNSingleton<ResourceLoader>.Instance.Load("UI/RecruitItem", RecruitTra).transform;
			row.localScale = Vector3.one;
			row.gameObject.AddComponent<RecruitItem>().Open(HNSingleton<PersonalInfo>.Instance.RecruitDatas[j]);
		}
	}

	private void Close()
	{
		HNSingleton<PersonalInfo>.Instance.IsMainPanel = true;
		gameObject.SetActive(false);
	}
}
