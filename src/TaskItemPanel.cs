/*
 * Drives one row of the daily newcomer task list. It shows the task's note, finds the saved
 * progress record for the task's day and id, and sets the button to claim, to go elsewhere, or to
 * claimed. Open caches the child references through Find before it calls UpdateTask, so UpdateTask
 * relies on Open having run first. Claiming adds the reward to the shared task progress in
 * PersonalInfo and marks the saved record as claimed. It then grants any configured experience,
 * refreshes the TaskPanel singleton and sends the whole task data to the server.
 */
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TaskItemPanel : MonoBehaviour {

    UnityEngine.UI.Text TaskTargetTxt;
    UnityEngine.UI.Text ScheduleTxt;
    UnityEngine.UI.Button ReceiveBtn;
    
    /// <summary>
    /// Task shown by this row; OnClickReceive reads its Day, Id and Reward.
    /// </summary>
    DailyNewPlayerDayTask dailyNewPlayerDayTask;

    /// <summary>
    /// Set by Find so the child lookups run once per row, even if Open is called again.
    /// </summary>
    bool isFind;
    void Find() {
        if (isFind) return;
        isFind = true;
        // If a child with one of these names is missing, transform.Find returns null and the
        // GetComponent call throws.
        this.TaskTargetTxt = this.transform.Find("TaskTargetTxt").GetComponent<UnityEngine.UI.Text>();
        this.ScheduleTxt = this.transform.Find("ScheduleTxt").GetComponent<UnityEngine.UI.Text>();
        this.ReceiveBtn = this.transform.Find("ReceiveBtn").GetComponent<UnityEngine.UI.Button>();
    }

    /// <summary>
    /// 每日新手任务面板
    /// </summary>
    /// <param name="task"></param>
    public void Open(DailyNewPlayerDayTask task) {
        // Stored before UpdateTask so the click handlers attached there read this task.
        this.dailyNewPlayerDayTask = task;
        Find();
        this.UpdateTask(task);
    }

    public void UpdateTask(DailyNewPlayerDayTask task) {
        // The same button can be set up many times; clearing it first keeps handlers from stacking
        // on repeated calls.
        this.ReceiveBtn.onClick.RemoveAllListeners();
        this.TaskTargetTxt.text = task.RewardNote;
        // When no saved record matches, the button and the progress text are left untouched, and
        // only the event with an empty dictionary is sent.
        DailyNewPlayerDayTaskSave dayTaskSave = GetDayTaskSave(task.Day, task.Id);
        // Gets the task key only when the task is claimable; it stays empty otherwise but is still
        // sent at the end.
        Dictionary<string, object> dayDic = new Dictionary<string, object>();
        if (dayTaskSave != null)
        {
            // An isReceive of 1 is treated as not yet claimed; any other value shows the claimed
            // state below.
            if (dayTaskSave.isReceive == 1)
            {
                // RewardType picks the live counter: 1 level, 2 ADCount, 3 LuckPrizeWheelCount, 4
                // RedBagCount; any other type leaves the button as it was. With target 5 and level
                // 7, type 1 shows the claim button.
                switch (task.RewardType)
                {
                    case 1:
                        // The claim check uses the config target task.TaskTarget, while the progress
                        // text uses the saved dayTaskSave.TaskTarget. The two must agree, or the
                        // button and the text can disagree.
                        if (task.TaskTarget <= PersonalInfo.Instance.Level)
                        {
                            this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "领取";
                            this.ReceiveBtn.onClick.AddListener(OnClickReceive);
                            dayDic.Add("noviceWelfare_task", $"{task.Day}_{task.Id}");
                            this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn");
                        }
                        else
                        {
                            this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "前往";
                            this.ReceiveBtn.onClick.AddListener(GoToHall);
                            this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn_1");
                        }
                        break;
                    case 2:
                        if (task.TaskTarget <= PersonalInfo.Instance.ADCount)
                        {
                            this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "领取";
                            this.ReceiveBtn.onClick.AddListener(OnClickReceive);
                            dayDic.Add("noviceWelfare_task", $"{task.Day}_{task.Id}");
                            this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn");
                        }
                        else
                        {
                            this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "前往";
                            this.ReceiveBtn.onClick.AddListener(GoToHall);
                            this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn_1");
                        }
                        break;
                    case 3:
                        // The wheel count is read through UIToolsTip.GetString, the same way as in
                        // the progress text and in TaskPanel's red-dot check.
                        if (task.TaskTarget <= UIToolsTip.GetString(ref PersonalInfo.Instance.LuckPrizeWheelCount))
                        {
                            this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "领取";
                            this.ReceiveBtn.onClick.AddListener(OnClickReceive);
                            dayDic.Add("noviceWelfare_task", $"{task.Day}_{task.Id}");
                            this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn");
                        }
                        else
                        {
                            this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "前往";
                            // Only the wheel task sends the player to the prize wheel; every other
                            // unmet task goes to GoToHall.
                            this.ReceiveBtn.onClick.AddListener(GoToPrizeWheel);
                            this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn_1");
                        }
                        break;
                    case 4:
                        if (task.TaskTarget <= PersonalInfo.Instance.RedBagCount)
                        {
                            this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "领取";
                            this.ReceiveBtn.onClick.AddListener(OnClickReceive);
                            dayDic.Add("noviceWelfare_task", $"{task.Day}_{task.Id}");
                            this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn");
                        }
                        else
                        {
                            this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "前往";
                            this.ReceiveBtn.onClick.AddListener(GoToHall);
                            this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn_1");
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Claimed state: the button is disabled, so the listeners cleared above are not
                // replaced.
                this.ReceiveBtn.interactable = false;
                this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "已领取";
                this.ReceiveBtn.GetComponent<UnityEngine.UI.Image>().sprite = ResourceLoader.Instance.LoadSprite("Texture/Task/ReceiveBtn");
            }

            // Progress text compares against the saved target. Reached values are green for type 1
            // and plain for the others; values not yet reached are red. With level 3 and target 5
            // it reads "(<color=red>3</color>/5)".
            switch (task.RewardType)
            {
                case 1:
                    if (PersonalInfo.Instance.Level >= dayTaskSave.TaskTarget)
                    {
                        this.ScheduleTxt.text = $"(<color=#1A952E>{PersonalInfo.Instance.Level}</color>/{dayTaskSave.TaskTarget})";
                    }
                    else
                    {
                        this.ScheduleTxt.text = $"(<color=red>{PersonalInfo.Instance.Level}</color>/{dayTaskSave.TaskTarget})";
                    }
                    break;
                case 2:
                    if (PersonalInfo.Instance.ADCount >= dayTaskSave.TaskTarget)
                    {
                        this.ScheduleTxt.text = $"({PersonalInfo.Instance.ADCount}/{dayTaskSave.TaskTarget})";
                    }
                    else
                    {
                        this.ScheduleTxt.text = $"(<color=red>{PersonalInfo.Instance.ADCount}</color>/{dayTaskSave.TaskTarget})";
                    }
                    break;
                case 3:
                    if (UIToolsTip.GetString(ref PersonalInfo.Instance.LuckPrizeWheelCount) >= dayTaskSave.TaskTarget)
                    {
                        this.ScheduleTxt.text = $"({UIToolsTip.GetString(ref PersonalInfo.Instance.LuckPrizeWheelCount)}/{dayTaskSave.TaskTarget})";
                    }
                    else
                    {
                        this.ScheduleTxt.text = $"(<color=red>{UIToolsTip.GetString(ref PersonalInfo.Instance.LuckPrizeWheelCount)}</color>/{dayTaskSave.TaskTarget})";
                    }
                    break;
                case 4:
                    if (PersonalInfo.Instance.RedBagCount >= dayTaskSave.TaskTarget)
                    {
                        this.ScheduleTxt.text = $"({PersonalInfo.Instance.RedBagCount}/{dayTaskSave.TaskTarget})";
                    }
                    else
                    {
                        this.ScheduleTxt.text = $"(<color=red>{PersonalInfo.Instance.RedBagCount}</color>/{dayTaskSave.TaskTarget})";
                    }
                    break;
                default:
                    break;
            }
        }
        // Sent on every UpdateTask call, with the task key only when the row is claimable.
        BuriedPointCtl.SendTackEvent("noviceWelfare_cash_click", dayDic);
    }

    /// <summary>
    /// Walks the nested save lists and returns the first record matching both id and day, or null.
    /// The record itself is returned, so changes made to it stay in taskData and are saved with it.
    /// </summary>
    DailyNewPlayerDayTaskSave GetDayTaskSave(int day, int id) {
        for (int i = 0; i < PersonalInfo.Instance.taskData.DailyNewPlayerDayTaskSaves.Count; i++) {
            for (int j = 0; j < PersonalInfo.Instance.taskData.DailyNewPlayerDayTaskSaves[i].Count; j++) {
                if (PersonalInfo.Instance.taskData.DailyNewPlayerDayTaskSaves[i][j].Id == id && PersonalInfo.Instance.taskData.DailyNewPlayerDayTaskSaves[i][j].day == day) {
                    return PersonalInfo.Instance.taskData.DailyNewPlayerDayTaskSaves[i][j];
                }
            }
        }
        return null;
    }

    void OnClickReceive()
    {
        // The reward is added to the shared progress that TaskPanel shows out of 100.
        PersonalInfo.Instance.taskData.TaskSchedule += this.dailyNewPlayerDayTask.Reward;
        // This handler is attached only after the same lookup found a record. Setting 2 makes
        // later UpdateTask and red-dot checks treat the task as claimed.
        DailyNewPlayerDayTaskSave dayTaskSave = GetDayTaskSave(this.dailyNewPlayerDayTask.Day, this.dailyNewPlayerDayTask.Id);
        dayTaskSave.isReceive = 2;
        this.ReceiveBtn.interactable = false;
        this.ReceiveBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "已领取";
        // UpdateTaskSchedule is passed as the dialog callback, so the progress bar refreshes when
        // the dialog is confirmed.
        UIToolsTip.Instance.OpenDialog(DialogType.OK, $"进度+{this.dailyNewPlayerDayTask.Reward}", TaskPanel.Instance.UpdateTaskSchedule);
        // Experience is granted only when a TaskExp constant exists in the config; the list is
        // searched again to read its value.
        if(PersonalInfo.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "TaskExp")!=null)
        {
            UIToolsTip.Instance.AddPlayerExp(PersonalInfo.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "TaskExp").value1);
        }
        // Refreshed after isReceive changes, so this day's red dot can clear.
        TaskPanel.Instance.UpdataTaskReddot();
        // The whole taskData is serialized with Newtonsoft and saved under the Task module name.
        ClientNET.Instance.RequestSaveGameData(GameModular.Task.ToString(), JsonConvert.SerializeObject(PersonalInfo.Instance.taskData));
    }

    void GoToPrizeWheel()
    {
        // Closing first puts IsMainPanel back to true before the wheel opens.
        TaskPanel.Instance.Close();
        PrizeWheelPanel.Instance.Open();
    }
    
    void GoToHall()
    {
        TaskPanel.Instance.Close();
        UIToolsTip.Instance.OpenDialog(DialogType.OK, "请开始游戏");
    }
}
