/*
 * A lazily created singleton panel that lists one button per configured day and the task rows for
 * the selected day, with a progress bar counted out of 100. Instance loads the prefab under the UI
 * canvas on first access. Open must run before LoadTaskTra or UpdataTaskReddot, because Find and
 * LoadDayItem set TaskTra, taskDayItemBtns and CurTaskDayItem. The day buttons are built once,
 * while the task rows are rebuilt on every Open. TaskItemPanel calls back into UpdateTaskSchedule
 * and UpdataTaskReddot after a claim.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 任务面板
/// </summary>
public class TaskPanel : MonoBehaviour {
    static TaskPanel instance;

    public static TaskPanel Instance {
        get {
            if (instance == null) {
                // The prefab is parented to the canvas and stretched to fill it by zeroing both
                // offsets; the component is added at runtime.
                var task = ResourceLoader.Instance.Load("UI/TaskPanel", GameController.instance.UICanvas.transform);
                task.transform.localScale = Vector3.one;
                task.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                task.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = task.AddComponent<TaskPanel>();
            }
            return instance;
        }
    }

    Transform DayItemTra;
    Transform TaskTra;
    List<TaskDayItemBtn> taskDayItemBtns;
    /// <summary>
    /// ID is the 1-based day that LoadTaskTra uses to pick that day's task list.
    /// </summary>
    public TaskDayItemBtn  CurTaskDayItem;

    UnityEngine.UI.Image TaskBar;
    UnityEngine.UI.Text TaskPrompt;
    UnityEngine.UI.Button WXBtn;

    bool IsFind;
    /// <summary>
    /// Keeps LoadDayItem from creating the day buttons again on later Opens.
    /// </summary>
    bool IsLoadBtn;
    void Find() {
        if (IsFind) return;
        IsFind = true;
        DayItemTra = this.transform.Find("Bg/Center/Viewport/Content");
        TaskTra = this.transform.Find("Bg/Bottom/Viewport/Content");

        this.transform.Find("Bg/CloseBtn").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(Close);

        this.TaskBar = this.transform.Find("Bg/Top/TaskBg/TaskBar").GetComponent<UnityEngine.UI.Image>();
        this.TaskPrompt = this.transform.Find("Bg/Top/TaskPrompt").GetComponent<UnityEngine.UI.Text>();
        this.WXBtn = this.transform.Find("Bg/Top/WXBtn").GetComponent<UnityEngine.UI.Button>();
        this.WXBtn.onClick.AddListener(OnClickWXBtn);
    }

    void OnClickWXBtn()
    {
        // Only shows a message: below 100 it asks for more progress, otherwise it states the level
        // needed.
        if(PersonalInfo.Instance.taskData.TaskSchedule<100)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, $"进度不足，进度100后即可提现");
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, $"68级可提现");
        }
    }

    public void Open() {
        this.gameObject.SetActive(true);
        // Cleared while the panel is open; Close sets it back.
        PersonalInfo.Instance.IsMainPanel = false;
        this.Find();
        LoadDayItem();
        LoadTaskTra();
        this.UpdateTaskSchedule();
        this.UpdataTaskReddot();
    }
    void LoadDayItem()
    {
        if (IsLoadBtn) return;
        IsLoadBtn = true;
        var dayTaskLists = PersonalInfo.Instance.gameConfig.DailyNewPlayerDayTaskList;
        if (taskDayItemBtns == null)
        {
            taskDayItemBtns = new List<TaskDayItemBtn>();
        }
        for (int i = 0; i < dayTaskLists.Count; i++)
        {
            var obj = ResourceLoader.Instance.Load("UI/DayItemBtn", DayItemTra).transform;
            obj.localScale = Vector3.one;
            TaskDayItemBtn dayBtn = obj.gameObject.AddComponent<TaskDayItemBtn>();
            dayBtn.Open(i);
            taskDayItemBtns.Add(dayBtn);
        }
        // A login count of 3 selects index 2; a count of 9 is capped to 7 and selects index 6.
        int day = PersonalInfo.Instance.taskData.PlayerLoginDayCount >= 7 ? 7 : PersonalInfo.Instance.taskData.PlayerLoginDayCount;
        CurTaskDayItem = taskDayItemBtns[day-1];
        CurTaskDayItem.SetSelect();

    }
    /// <summary>
    /// The unused parameter lets this method serve as a dialog callback.
    /// </summary>
    public void UpdateTaskSchedule(DialogButton dialog = DialogButton.OK)
    {
        if (this.TaskBar != null)
        {
            // Progress 45 gives a fill of 0.45; Image clamps fillAmount to the range 0 to 1.
            this.TaskBar.fillAmount = PersonalInfo.Instance.taskData.TaskSchedule * 0.01f;
        }
        if (this.TaskPrompt != null)
        {
            this.TaskPrompt.text = $"提现进度：{PersonalInfo.Instance.taskData.TaskSchedule}/100";
        }
    }
    public void LoadTaskTra()
    {
        if (this.TaskTra != null)
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same during
            // this loop.
            for (int i = 0; i < this.TaskTra.childCount; i++)
            {
                Destroy(this.TaskTra.GetChild(i).gameObject);
            }
            var dayTaskLists = PersonalInfo.Instance.gameConfig.DailyNewPlayerDayTaskList;
            // ID is 1-based, so day 1 reads list index 0.
            for (int i = 0; i < dayTaskLists[CurTaskDayItem.ID-1].Count; i++)
            {
                var obj = ResourceLoader.Instance.Load("UI/TaskItem", TaskTra).transform;
                obj.localScale = Vector3.one;
                TaskItemPanel taskItem = obj.gameObject.AddComponent<TaskItemPanel>();
                taskItem.Open(dayTaskLists[CurTaskDayItem.ID - 1][i]);
            }
        }
    }

    public void Close()
    {
        // The main UI red dot is refreshed before control returns to the main panel.
        UIManager.Instance.UpdataTaskReddot();
        PersonalInfo.Instance.IsMainPanel = true;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 更新任务红点提示
    /// </summary>
    public void UpdataTaskReddot() {
        // Stops at the first day beyond the login count; buttons after it keep whatever red state
        // they had.
        for (int i = 0; i < taskDayItemBtns.Count; i++) 
        {
            if (PersonalInfo.Instance.taskData.PlayerLoginDayCount < (i+1)) return;
            // FindAll keeps only the records in slot i whose day equals i + 1.
            var dayTaskSavesToDay = PersonalInfo.Instance.taskData.DailyNewPlayerDayTaskSaves[i].FindAll(t => t.day == i + 1);
            if (dayTaskSavesToDay != null)
            {
                // Cleared first, then set again if any record is claimable, so one claimable task
                // is enough to light the dot.
                taskDayItemBtns[i].ShowRed(false);
                for (int j = 0; j < dayTaskSavesToDay.Count; j++)
                {
                    // Same rule as TaskItemPanel, but it uses the saved RewardType and TaskTarget:
                    // the target is met and isReceive is still 1.
                    switch (dayTaskSavesToDay[j].RewardType)
                    {
                        case 1:
                            if (dayTaskSavesToDay[j].TaskTarget <= PersonalInfo.Instance.Level && dayTaskSavesToDay[j].isReceive == 1)
                            {
                                taskDayItemBtns[i].ShowRed(true);
                            }
                            break;
                        case 2:
                            if (dayTaskSavesToDay[j].TaskTarget <= PersonalInfo.Instance.ADCount && dayTaskSavesToDay[j].isReceive == 1)
                            {
                                taskDayItemBtns[i].ShowRed(true);
                            }
                            break;
                        case 3:
                            if (dayTaskSavesToDay[j].TaskTarget <= UIToolsTip.GetString(ref PersonalInfo.Instance.LuckPrizeWheelCount) && dayTaskSavesToDay[j].isReceive == 1)
                            {
                                taskDayItemBtns[i].ShowRed(true);
                            }
                            break;
                        case 4:
                            if (dayTaskSavesToDay[j].TaskTarget <= PersonalInfo.Instance.RedBagCount && dayTaskSavesToDay[j].isReceive == 1)
                            {
                                taskDayItemBtns[i].ShowRed(true);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                taskDayItemBtns[i].ShowRed(false);
            }
        }

    }
}
