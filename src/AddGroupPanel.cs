/*
 * Shows a group-joining QR code that the server supplies, on a panel that fills the game canvas
 * and is built on first access. Open reuses the sprite cached in PersonalInfo.QRCodeSpr, or else
 * asks ClientNET for an image URL. The callback then downloads the image into QRCodeImg through
 * UIToolsTip.GetImage and caches it if ResourceLoader.spriteDic holds it afterwards. Open and
 * Close flip PersonalInfo.IsMainPanel, so other code can tell that the menu is covered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The join-the-group panel: shows the WeChat QR code the server hands out, fetched once and kept
/// in PersonalInfo.QRCodeSpr.
/// </summary>
public class AddGroupPanel : MonoBehaviour
{
    private static AddGroupPanel instance;
    public static AddGroupPanel Instance
    {
        get
        {
            if (instance == null)
            {
                // Zeroing both offsets stretches the prefab over its parent, and the panel stays
                // hidden until Open.
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/AddGroupPanel", GameController.instance.UICanvas.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                // AddComponent runs Awake at once on the still-active object, so the child lookups
                // and the close listener exist before the panel is hidden.
                instance = go.AddComponent<AddGroupPanel>();
                go.SetActive(false);
            }
            return instance;
        }
    }

    private Image QRCodeImg;
    private Button CloseBtn;

    private void Awake()
    {
        QRCodeImg = transform.Find("Bg/QRCode").GetComponent<Image>();
        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(Close);
    }

    public void Open()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        if (HNSingleton<PersonalInfo>.Instance.QRCodeSpr != null)
        {
            QRCodeImg.sprite = HNSingleton<PersonalInfo>.Instance.QRCodeSpr;
        }
        else
        {
            ClientNET.Instance.WXQRcodeRequest(CallWXQRcodeBack);
        }
    }

    private void CallWXQRcodeBack(RequestCallBackData data)
    {
        // A reply that comes after the panel has closed starts no download, because a coroutine
        // cannot run on an inactive object. A failure dialog shows only when the request itself
        // failed.
        if (data.result && gameObject.activeInHierarchy)
        {
            StartCoroutine(LoadQRCode(data.param.ToString()));
        }
        else if (!data.result)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, data.msg);
        }
    }

    private IEnumerator LoadQRCode(string url)
    {
        yield return UIToolsTip.Instance.GetImage(url, QRCodeImg);
        // Kept only when the download worked; a failed one leaves the default icon, fetched again
        // next time.
        if (HNSingleton<ResourceLoader>.Instance.spriteDic.ContainsKey(url))
        {
            HNSingleton<PersonalInfo>.Instance.QRCodeSpr = HNSingleton<ResourceLoader>.Instance.spriteDic[url];
        }
    }

    private void Close()
    {
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = true;
        gameObject.SetActive(false);
    }
}
