using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One dialog opened by UIToolsTip.OpenDialog on a UI/Dialog* prefab. OK and OKCancel wait for a
/// button; AutoClose and AutoCloseCover close themselves after a moment.
/// </summary>
public class GTDialog : MonoBehaviour
{
    private DialogInfo info;

    public void OnInit(DialogInfo dialogInfo)
    {
        info = dialogInfo;
        transform.Find("Bg/TitleTxt").GetComponent<Text>().text = info.titleTxt;
        transform.Find("Bg/ContentTxt").GetComponent<Text>().text = info.text;
        switch (info.type)
        {
            case DialogType.OK:
            case DialogType.OKCancel:
                transform.Find("Bg/OKBtn").GetComponent<Button>().onClick.AddListener(() => OnClickBtn(DialogButton.OK));
                Transform cancel = transform.Find("Bg/CancelBtn");
                cancel.gameObject.SetActive(info.type == DialogType.OKCancel);
                cancel.GetComponent<Button>().onClick.AddListener(() => OnClickBtn(DialogButton.Cancel));
                break;
            default:
                Invoke("Close", 1.5f);
                break;
        }
    }

    private void OnClickBtn(DialogButton btn)
    {
        // Closed first, so a dialog the callback opens is not held back by isShow.
        Close();
        if (info.btnOnclickEvent != null)
        {
            info.btnOnclickEvent(btn);
        }
    }

    private void Close()
    {
        UIToolsTip.Instance.isShow = false;
        Destroy(gameObject);
        if (UIToolsTip.Instance.DiallogInfoQueue.Count > 0)
        {
            DialogInfo next = UIToolsTip.Instance.DiallogInfoQueue.Dequeue();
            UIToolsTip.Instance.OpenDialog(next.type, next.text, next.btnOnclickEvent, next.titleTxt);
        }
    }
}
