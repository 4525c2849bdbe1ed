/*
 * Runs an online-time countdown through a sequence of timed reward entries and keeps its progress
 * in PersonalInfo.OnlineReceiveList. Start rebuilds that list from gameConfig.OnlineRedList when
 * it is null or empty, or when LastOfflineTime differs from TimeManager.GetNowTimeDayInt.
 * Otherwise Start resumes at the first entry whose isReceive is 0. Update then counts the current
 * entry down about once a second and writes the remaining time back. When an entry reaches zero,
 * Update marks it, moves to the next one and tells OnlinePanel to refresh. Other code reads the
 * state through GetOnlineIndex, GetCurOnlineTime and GetTimeBar.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineController : MonoBehaviour
{
    public static OnlineController Instance;
    private List<OnlineRedData> onlineRedList;
    float curTime;
    int onlineTime;
    int onlineIndex;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        InitOnlineTimerState();
    }

    private void InitOnlineTimerState() //-1 = 未找到 -2= 倒计时结束
    {
        if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList == null || HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Count == 0)
        {
            if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList == null)
            {
                HNSingleton<PersonalInfo>.Instance.OnlineReceiveList = new List<OnlineReceiveData>();
            }
            onlineIndex = 0;
            onlineRedList = HNSingleton<PersonalInfo>.Instance.gameConfig.OnlineRedList;
            // Each entry's id equals its list position, and its remaining and max times both start
            // at the configured OnlineTime. OnlineRedList needs at least one entry, because entry
            // 0 is read right after the loop.
            for (var i = 0; i < HNSingleton<PersonalInfo>.Instance.gameConfig.OnlineRedList.Count; i++) 
            {
                OnlineReceiveData data = new OnlineReceiveData();
                data.id = i;
                data.OnlineRemainingTime = onlineRedList[i].OnlineTime;
                data.isReceive = 0;
                data.MaxOnlineTime = onlineRedList[i].OnlineTime;
                HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Add(data);
            }
            onlineIndex = 0;
            onlineTime = HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[onlineIndex].OnlineRemainingTime;
            return;
        }
        // When LastOfflineTime differs from today's day value, the saved progress is discarded and
        // the list is rebuilt from config, starting over at entry 0.
        if (HNSingleton<PersonalInfo>.Instance.LastOfflineTime != TimeManager.GetNowTimeDayInt())//比较时间
        {
            if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList == null)
            {
                HNSingleton<PersonalInfo>.Instance.OnlineReceiveList = new List<OnlineReceiveData>();
            }
                HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Clear();
            onlineRedList = HNSingleton<PersonalInfo>.Instance.gameConfig.OnlineRedList;
            for (var i = 0; i < HNSingleton<PersonalInfo>.Instance.gameConfig.OnlineRedList.Count; i++)
            {
                OnlineReceiveData data = new OnlineReceiveData();
                data.id = i;
                data.OnlineRemainingTime = onlineRedList[i].OnlineTime;
                data.isReceive = 0;
                data.MaxOnlineTime = onlineRedList[i].OnlineTime;
                HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Add(data);
            }
            onlineIndex = 0;
            onlineTime = HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[onlineIndex].OnlineRemainingTime;
            return;

        }

        if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Find(data => data.isReceive == 0) != null)
        {
            // The id that Find returns is used as a list index, which works because ids were
            // assigned as list positions when the list was built.
            onlineIndex = HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Find(data => data.isReceive == 0).id;
            onlineTime = HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[onlineIndex].OnlineRemainingTime;
            return;
        }

        // With no unfinished entry left, -1 stops Update and makes GetTimeBar report a full bar.
        onlineIndex = -1;
        onlineTime = 0;

    }
    /// <summary>
    /// 获取 当前倒计时的默认奖励索引
    /// </summary>
    /// <returns></returns>
    public int GetOnlineIndex()
    {
        return onlineIndex;
    }
    /// <summary>
    /// 获取当前倒计时
    /// </summary>
    /// <returns></returns>
    public string GetCurOnlineTime()
    {
        return TimeManager.ConversionDisplayTime(onlineTime);
    }

    /// <summary>
    /// 获取进度条显示
    /// </summary>
    public float GetTimeBar()
    {
        // Both -1 and -2 mean nothing is counting, and both show as a full bar.
        if (onlineIndex <= -1)
        {
            return 1.0f;
        }

        int maxTime = HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[onlineIndex].MaxOnlineTime;
        if (onlineIndex==0)
        {
            return 0.0f;
        }
        // Entries 1 to 3 each fill one third of the bar, while entry 0 keeps it at 0. For example,
        // index 2 with maxTime 600 and onlineTime 300 gives 1/3 * 300/600 + 1/3 = 0.5.
        return 1.0f / 3 / maxTime * (maxTime - onlineTime) + (onlineIndex - 1) * 1.0f / 3;
    }

    void Update()
    {
        if (onlineIndex < 0)
        {
            return;
        }

        curTime += Time.deltaTime;

        // curTime is reset to 0 rather than reduced by one second, so the overshoot past 1.0 is
        // dropped and each tick takes slightly more than a second.
        if (curTime > 1.0f)
        {
            curTime = 0.0f;
            onlineTime--;

            if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList!=null&&HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Count> onlineIndex)
            {
                // Writing the remaining time back on each tick is what lets InitOnlineTimerState
                // resume a countdown partway through.
                HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[onlineIndex].OnlineRemainingTime = onlineTime;

                if (onlineTime == 0)
                {
                    // Setting isReceive to 1 makes the resume search in InitOnlineTimerState skip
                    // this entry.
                    HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[onlineIndex].isReceive = 1;

                    onlineIndex++;

                    // After the fourth entry the index becomes -2 and Update stops, whatever the
                    // list length.
                    if (onlineIndex >= 4)
                    {
                        onlineIndex = -2;
                    }
                    else if (HNSingleton<PersonalInfo>.Instance.OnlineReceiveList.Count > onlineIndex)
                    {
                        onlineTime = HNSingleton<PersonalInfo>.Instance.OnlineReceiveList[onlineIndex].OnlineRemainingTime;
                    }
                    else
                    {
                        onlineTime = 0;
                    }

                    OnlinePanel.Instance.UpdateShowIcon();
                }
            }
        }
    }
}
