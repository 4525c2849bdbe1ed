/*
 * Shows a prize-details panel that is loaded once from a prefab under the UI canvas when Instance
 * is first read; Open shows it and Close hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizeInfo : MonoBehaviour
{
    //活动详情的奖品详情
    private static PrizeInfo instance;
    public static PrizeInfo Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UI/PrizeInfo", GameController.instance.UICanvas.transform);
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = obj.AddComponent<PrizeInfo>();
            }
            return instance;
        }
    }
    public void Open()
    {
        gameObject.SetActive(true);
        // A null CloseBtn marks the first Open, so the button is looked up and its listener is
        // added only once.
        if (CloseBtn == null)
        {
            CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
            CloseBtn.onClick.AddListener(Close);
        }
    }
    Button CloseBtn;
    private void Close()
    {
        gameObject.SetActive(false);
    }
}
