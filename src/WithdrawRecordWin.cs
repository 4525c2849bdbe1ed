/*
 * Shows the withdrawal record list. Instance lazily loads the window prefab under the UI canvas,
 * OnInit activates it and stores the records, and Start builds one row per record with its time,
 * message and a state-dependent amount. CloseWin destroys the object, and Unity's null comparison
 * on destroyed objects makes the next Instance access load a fresh window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WithDrawRecordWin : MonoBehaviour
{
    private static WithDrawRecordWin instance;
    private Button closeBtn;

    public static WithDrawRecordWin Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/WithDrawRecordsWin", GameController.instance.UICanvas.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = go.AddComponent<WithDrawRecordWin>();
            }
            return instance;
        }
    }
    List<WithDrawRecordData> data;

    Transform content;

    /// <summary>
    /// Must run before Start, since rows are built only there; a later call on the same live window
    /// updates data but adds no rows. A param of any other type throws InvalidCastException.
    /// </summary>
    public void OnInit(object param)
    {
        gameObject.SetActive(true);

        if (param == null)
        {
            data = null;
            return;
        }
        data = (List<WithDrawRecordData>)param;
    }

    void Start()
    {
        InitUI();
    }

    void InitUI()
    {
        closeBtn = transform.Find("bg/tab/close/btn").GetComponent<Button>();
        closeBtn.onClick.AddListener(CloseWin);

        content = transform.Find("bg/Scroll View/Viewport/Content");
        if (data != null)
        {
            for (int i = 0; i < data.Count; i++)
            {
                GameObject row = HNSingleton<ResourceLoader>.Instance.Load("UI/SingleMSG", content);
                row.transform.name = i.ToString();
                row.transform.localPosition = Vector3.zero;
                row.transform.localScale = Vector3.one;

                var time = row.transform.Find("tab/Text").GetComponent<Text>();
                time.text = data[i].created_at;

                var tips = row.transform.Find("content/tips").GetComponent<Text>();
                tips.text = data[i].msg;

                var des = row.transform.Find("content/des").GetComponent<Text>();
                des.text = GetTabByState(data[i].status, data[i].money);
                // Only the last row shows its noData child.
                row.transform.Find("noData").gameObject.SetActive(i == data.Count - 1);
            }
        }
    }

    string GetTabByState(int state, int money)
    {
        string resultTab = "";
        // States 0 and 2 show the amount, for example 250 gives 2.5元; state 1 and any other value
        // give an empty string.
        switch (state)
        {
            case 0://失败
                resultTab = $"{money * 0.01}元";
                break;
            case 1://申请
                resultTab = "";
                break;
            case 2://成功
                resultTab = $"{money * 0.01}元";
                break;
        }
        return resultTab;
    }

    void CloseWin()
    {
        Destroy(gameObject);
    }
}
