using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lamp: a bar on the tip canvas, above every panel, that shows the server's notices one after
/// another. It lives on UIToolsTip's object, so it is kept across scene loads.
/// </summary>
public class BroadcastPanel : MonoBehaviour
{
    private static BroadcastPanel instance;
    public static BroadcastPanel Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/BroadcastPanel", UIToolsTip.Instance.transform);
                go.transform.localScale = Vector3.one;
                instance = go.AddComponent<BroadcastPanel>();
                go.SetActive(false);
            }
            return instance;
        }
    }

    /// <summary>
    /// Seconds each notice stays on the bar.
    /// </summary>
    private const float NoticeTime = 5f;
    private List<string> notices = new List<string>();
    private Text NoticeTxt;

    private void Awake()
    {
        NoticeTxt = transform.Find("Bg/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Fetches the notices (a list of texts). If the menu is already up, they are shown at once.
    /// </summary>
    public void SetData()
    {
        ClientNET.Instance.RequestGameBroadcast(CallGameBroadcastBack);
    }

    private void CallGameBroadcastBack(RequestCallBackData data)
    {
        if (!data.result || data.param == null)
        {
            return;
        }
        notices = JsonConvert.DeserializeObject<List<string>>(JsonConvert.SerializeObject(data.param)) ?? new List<string>();
        if (!HNSingleton<PersonalInfo>.Instance.IsExamine && UIManager.Instance != null && UIManager.Instance.gameObject.activeInHierarchy)
        {
            ShowBroadcast();
        }
    }

    public void ShowBroadcast()
    {
        if (notices.Count == 0)
        {
            return;
        }
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        StopAllCoroutines();
        StartCoroutine(PlayNotices());
    }

    private IEnumerator PlayNotices()
    {
        foreach (string notice in notices.ToArray())
        {
            NoticeTxt.text = notice;
            yield return new WaitForSeconds(NoticeTime);
        }
        gameObject.SetActive(false);
    }
}
