/*
 * Shows the ranking history in a day tab and a week tab, plus a button that fetches withdrawal
 * records. On first use, Instance builds the panel from a prefab under the game canvas, adds this
 * component and keeps the panel hidden. Open then shows it on top, clears PersonalInfo.IsMainPanel
 * and loads the selected tab. Each tab's FoldableMenu is filled from
 * PersonalInfo.historyRankAllDatas; once both have been filled, switching tabs only changes which
 * menu is visible. Closing sets IsMainPanel back, refreshes the rank red dot through UIManager and
 * hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LastRankPanel : MonoBehaviour
{
    private static LastRankPanel instance;
    public static LastRankPanel Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject rank = HNSingleton<ResourceLoader>.Instance.Load("UI/LastRankPanel", GameController.instance?.UICanvas.transform);
                // Zeroing both offsets puts the panel's edges exactly on its anchors.
                rank.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                rank.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = rank.AddComponent<LastRankPanel>();
                // The panel starts hidden and first among its siblings; Open later moves it to
                // last so it draws above the rest of the canvas.
                rank.gameObject.SetActive(false);
                rank.transform.SetAsFirstSibling();
            }

            return instance;
        }
    }
    private Toggle DayToggle;
    private Toggle WeekToggle;
    private Button CloseBtn;
    private Button MingXiBtn;
    private bool isFind = false;
    private RankType CurRankType = RankType.RankDay;

    private RankType lastRantype = RankType.RankDay;
    private FoldableMenu DayfoldableMenu;
    private FoldableMenu WeekfoldableMenu;
    public int LastOnClickTime { get; private set; }

    bool isLoadDay = false;
    bool isLoadWeek = false;
    private void Awake()
    {
        Find();
    }


    private void Find()
    {
        // isFind limits Find to a single run, so each button and toggle gets its listener exactly
        // once.
        if (isFind) return;
        isFind = true;

        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(() => 
        {
            HNSingleton<PersonalInfo>.Instance.IsMainPanel = true;
            UIManager.Instance.UpdateRankRed();
            gameObject.SetActive(false);
        });

        DayToggle = transform.Find("Bg/Group/DayToggle").GetComponent<Toggle>();
        WeekToggle = transform.Find("Bg/Group/WeekToggle").GetComponent<Toggle>();

        DayToggle.onValueChanged.AddListener(DayToggleListenet);
        WeekToggle.onValueChanged.AddListener(WeekToggleListenet);

        MingXiBtn = transform.Find("Bg/MingXiBtn").GetComponent<Button>();
        MingXiBtn.onClick.AddListener(OnClickMingXiBtn);

        DayfoldableMenu = transform.Find("Bg/DayCenter").GetComponent<FoldableMenu>();
        WeekfoldableMenu = transform.Find("Bg/WeekCenter").GetComponent<FoldableMenu>();
    }

    private void OnClickMingXiBtn()
    {
        // A click less than one TimeManager time unit after the last accepted click is dropped.
        // LastOnClickTime starts at 0, so the first click goes through.
        if (TimeManager.GetNowTimeInt() - LastOnClickTime < 1) return;
        LastOnClickTime = TimeManager.GetNowTimeInt();
        ClientNET.Instance.RequestWithDrawRecord(RequestWithDrawRecordBack);
    }
    void RequestWithDrawRecordBack(RequestCallBackData data)
    {
        // A failed request and a successful one with a null param both show the same auto-closing
        // dialog. Only a non-null param reaches WithDrawRecordWin.OnInit.
        if (data.result)
        {
            if (data.param == null)
            {
                UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "暂无提现记录！", null, "");
                return;
            }
            WithDrawRecordWin.Instance.OnInit(data.param);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "暂无提现记录！", null, "");
        }
    }
    private void WeekToggleListenet(bool isOn)
    {
        if (isOn)
        {
            CurRankType = RankType.RankWeek;
            // lastRantype starts as RankDay, so turning the day tab on at start does nothing; Open
            // does the first load. LoadRankItem loads whichever tab CurRankType names.
            if (lastRantype != CurRankType)
            {
                lastRantype = CurRankType;
                LoadRankItem();
            }
        }
    }

    private void DayToggleListenet(bool isOn)
    {
        // Off events are ignored, so a tab switch acts only through the toggle that turned on.
        if (isOn)
        {
            CurRankType = RankType.RankDay;
            if (lastRantype != CurRankType)
            {
                lastRantype = CurRankType;
                LoadRankItem();
            }
        }
    }

    private void LoadRankItem()
    {
        // When both flags are set, both menus have been initialized, so this branch only swaps
        // visibility and does not read the data again. Until then, each call initializes the
        // chosen tab's menu again. For example, opening the panel twice on the day tab calls
        // DayfoldableMenu.Init twice, because isLoadWeek is still false.
        if (isLoadDay&&isLoadWeek)
        {
            switch (CurRankType)
            {
                case RankType.RankWeek:
                    WeekfoldableMenu.gameObject.SetActive(true);
                    DayfoldableMenu.gameObject.SetActive(false);
                    break;
                case RankType.RankDay:
                    WeekfoldableMenu.gameObject.SetActive(false);
                    DayfoldableMenu.gameObject.SetActive(true);
                    break;
                default:
                    WeekfoldableMenu.gameObject.SetActive(false);
                    DayfoldableMenu.gameObject.SetActive(true);
                    break;
            }
            return;
        }
       
        // The data is read from PersonalInfo at load time, so changes made after a menu's Init do
        // not appear until it is initialized again.
        List<HistoryRankListData> curData = null;
        switch (CurRankType)
        {
            case RankType.RankWeek:
                curData = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek;
                WeekfoldableMenu.gameObject.SetActive(true);
                DayfoldableMenu.gameObject.SetActive(false);
                WeekfoldableMenu.Init(curData, "week");
                isLoadWeek = true;
                break;
            case RankType.RankDay:
                curData = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay;
                WeekfoldableMenu.gameObject.SetActive(false);
                DayfoldableMenu.gameObject.SetActive(true);
                DayfoldableMenu.Init(curData, "day");
                isLoadDay = true;
                break;
            // Any other RankType falls back to the day list.
            default:
                curData = HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay;
                WeekfoldableMenu.gameObject.SetActive(false);
                DayfoldableMenu.gameObject.SetActive(true);
                DayfoldableMenu.Init(curData, "day");
                isLoadDay = true;
                break;
        }
    }

    /// <summary>
    /// CurRankType keeps its value after closing, so reopening shows the tab that was last
    /// selected.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        transform.SetAsLastSibling();
        LoadRankItem();
    }
}
