/*
 * Checks the seven-day novice task panel against the server-side account. The tests open the panel
 * from the menu, read tabs and rows through the child-index helpers below, and press buttons by
 * invoking their onClick directly. Server state is edited between two Harness.Start calls with the
 * same device id, so the second start loads the edited content or Task module. Saved reads back
 * what the client last wrote to the account's Task module.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

// The novice tasks (TaskPanel, TaskDayItemBtn, TaskItemPanel).
public class TaskTests
{
    static PersonalInfo Info => HNSingleton<PersonalInfo>.Instance;
    /// <summary>
    /// Tabs are children of Center/Viewport/Content in day order, so day 1 is child 0; rows are
    /// children of Bottom/Viewport/Content by task index.
    /// </summary>
    static Transform Tab(Player p, int day) => p.Find("Center/Viewport/Content").transform.GetChild(day - 1);
    static Transform Row(Player p, int i) => p.Find("Bottom/Viewport/Content").transform.GetChild(i);
    static bool Selected(Player p, int day) => Tab(p, day).Find("Select").gameObject.activeSelf;
    static bool TabDot(Player p, int day) => Tab(p, day).Find("Red").gameObject.activeSelf;
    /// <summary>
    /// Waits 0.2 s after the click so the panel has redrawn or shown its dialog before the test
    /// reads it.
    /// </summary>
    static void TapTab(Player p, int day) { Tab(p, day).GetComponent<Button>().onClick.Invoke(); p.Wait(0.2f); }
    static string Note(Player p, int i) => Row(p, i).Find("TaskTargetTxt").GetComponent<Text>().text;
    static string Progress(Player p, int i) => Row(p, i).Find("ScheduleTxt").GetComponent<Text>().text;
    static Button Claim(Player p, int i) => Row(p, i).Find("ReceiveBtn").GetComponent<Button>();
    static string ClaimText(Player p, int i) => Claim(p, i).transform.GetChild(0).GetComponent<Text>().text;
    /// <summary>
    /// Deserializes the account's Task module JSON, i.e. the task state the client saved.
    /// </summary>
    static TaskData Saved(Account me) => JsonConvert.DeserializeObject<TaskData>(me.Modules["Task"]);

    [Fact]
    public void TheFirstDayIsSelectedLaterDaysAreLockedAndWithdrawingNeedsProgress()
    {
        var p = Harness.Start();
        p.Tap("TaskBtn");
        p.Wait(0.5f);
        Assert.Equal(Enumerable.Range(1, 7).Select(d => $"第{d}天"), Enumerable.Range(1, 7).Select(d => Tab(p, d).Find("Text").GetComponent<Text>().text));
        Assert.Equal(new[] { true, false, false, false, false, false, false }, Enumerable.Range(1, 7).Select(d => Selected(p, d)));
        Assert.DoesNotContain(true, Enumerable.Range(1, 7).Select(d => TabDot(p, d)));
        Assert.Equal(new[] { "等级达到2级", "观看1次视频", "红包币达到1000" }, Enumerable.Range(0, 3).Select(i => Note(p, i)));
        // While short of its target the current value is shown in red: level 1 of 2, 0 of 1 video,
        // 0 of 1000 coins.
        Assert.Equal(new[] { "(<color=red>1</color>/2)", "(<color=red>0</color>/1)", "(<color=red>0</color>/1000)" }, Enumerable.Range(0, 3).Select(i => Progress(p, i)));
        Assert.All(Enumerable.Range(0, 3), i => Assert.Equal("前往", ClaimText(p, i)));
        Assert.Equal("提现进度：0/100", p.Text("Top/TaskPrompt"));
        Assert.Equal(0f, p.Find("TaskBg/TaskBar").GetComponent<Image>().fillAmount);

        // On the first login day, day 2 is locked: tapping it shows the lock dialog and leaves day
        // 1 selected with its rows unchanged.
        TapTab(p, 2);
        Assert.Equal("累计登陆2天后开启", p.Text("DialogAutoClose/Bg/ContentTxt"));
        Assert.True(Selected(p, 1));
        Assert.False(Selected(p, 2));
        Assert.Equal("等级达到2级", Note(p, 0));
        // Waits 2 s so the auto-closing dialog is gone before the next dialog text is read.
        p.Wait(2);

        Assert.True(p.Tap("Top/WXBtn"));
        p.Wait(0.2f);
        Assert.Equal("进度不足，进度100后即可提现", p.Text("DialogAutoClose/Bg/ContentTxt"));
    }

    [Fact]
    public void ClaimingAddsProgressAndExpSavesAndSurvivesARestart()
    {
        // The device id is read after a first start so the restart below logs in to the same
        // account.
        Harness.Start();
        string device = Environment.GetEnvironmentVariable("DEVICE_ID");
        var me = ServerSide.Me();
        // ADCount of 1 in the server content completes day 1's video task, so row 1 shows 1/1, the
        // claim label and the tab's red dot.
        me.Content = ServerSide.Content(d => d.ADCount = 1);
        var p = Harness.Start(device);
        p.Tap("TaskBtn");
        p.Wait(0.5f);
        Assert.True(TabDot(p, 1));
        Assert.Equal("(1/1)", Progress(p, 1));
        Assert.Equal("领取", ClaimText(p, 1));

        // Refreshed once more, the row still claims its reward once.
        Row(p, 1).GetComponent<TaskItemPanel>().UpdateTask(Info.gameConfig.DailyNewPlayerDayTaskList[0][1]);
        // After a single claim the row reads claimed, its button is disabled and the day-1 dot
        // goes out; a TaskSchedule of 5 and an isReceive of 2 are what the client saved.
        Claim(p, 1).onClick.Invoke();
        p.Wait(0.5f);
        Assert.Equal("已领取", ClaimText(p, 1));
        Assert.False(Claim(p, 1).interactable);
        Assert.False(TabDot(p, 1));
        Assert.Equal("进度+5", p.Text("DialogOK/Bg/ContentTxt"));
        Assert.Equal(20, UIToolsTip.GetString(ref Info.curExp));
        TaskData saved = Saved(me);
        Assert.Equal(5, saved.TaskSchedule);
        Assert.Equal(2, saved.DailyNewPlayerDayTaskSaves[0].Single(t => t.Id == 2).isReceive);

        Assert.True(p.Tap("DialogOK/Bg/OKBtn"));
        p.Wait(0.2f);
        Assert.Equal("提现进度：5/100", p.Text("Top/TaskPrompt"));
        // fillAmount is progress over the 100 target: 5 / 100 = 0.05, compared to 3 decimal
        // places.
        Assert.Equal(0.05f, p.Find("TaskBg/TaskBar").GetComponent<Image>().fillAmount, 3);
        Assert.True(p.Tap("TaskPanel/Bg/CloseBtn"));
        // With nothing left to claim, the menu's task button loses its red dot once the panel
        // closes.
        Assert.False(p.Dot("TaskBtn"));

        // Restart on the same device: the claimed state now comes from the saved Task module.
        p = Harness.Start(device);
        p.Tap("TaskBtn");
        p.Wait(0.5f);
        Assert.Equal("已领取", ClaimText(p, 1));
        Assert.False(Claim(p, 1).interactable);
        Assert.Equal("提现进度：5/100", p.Text("Top/TaskPrompt"));
    }

    [Fact]
    public void ASecondLoginDayOpensDayTwoWhoseRowsLeadToTheWheelOrTheGame()
    {
        Harness.Start();
        string device = Environment.GetEnvironmentVariable("DEVICE_ID");
        var me = ServerSide.Me();
        TaskData task = Saved(me);
        // Moving TaskTime one day back makes the next start count a second login day, which
        // unlocks and selects day 2.
        task.TaskTime = TimeManager.GetNowTimeDayInt() - 1;
        me.Modules["Task"] = JsonConvert.SerializeObject(task);
        var p = Harness.Start(device);
        p.Tap("TaskBtn");
        p.Wait(0.5f);
        Assert.True(Selected(p, 2));
        Assert.False(Selected(p, 1));
        Assert.Equal(new[] { "等级达到3级", "幸运转盘抽奖2次" }, Enumerable.Range(0, 2).Select(i => Note(p, i)));
        TapTab(p, 3);
        Assert.Equal("累计登陆3天后开启", p.Text("DialogAutoClose/Bg/ContentTxt"));

        // Day 1 stays open to go back to.
        TapTab(p, 1);
        Assert.True(Selected(p, 1));
        Assert.False(Selected(p, 2));
        Assert.Equal("等级达到2级", Note(p, 0));
        TapTab(p, 2);

        Assert.Equal("前往", ClaimText(p, 1));
        // This row's go button closes the task panel and opens the prize wheel instead of
        // claiming.
        Claim(p, 1).onClick.Invoke();
        p.Wait(0.5f);
        Assert.False(p.Find("TaskPanel").activeSelf);
        Assert.True(p.Find("PrizeWheelPanel").activeSelf);
        p.Wait(1.5f);

        p.Tap("TaskBtn");
        p.Wait(0.5f);
        // Row 0, the level task, closes the panel and shows a dialog that points to starting a
        // game.
        Claim(p, 0).onClick.Invoke();
        p.Wait(0.2f);
        Assert.False(p.Find("TaskPanel").activeSelf);
        Assert.Equal("请开始游戏", p.Text("DialogOK/Bg/ContentTxt"));
    }
}
