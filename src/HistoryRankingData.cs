/*
 * Serializable containers for past daily and weekly rankings, stored in
 * PersonalInfo.historyRankAllDatas. Each cycle holds a ranked player list, a claim status and the
 * current user's own entry.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 历史排行数据
/// </summary>
[System.Serializable]
public class HistoryRankAllData
{
    /// <summary>
    /// 日
    /// </summary>
    public List<HistoryRankListData> RankDay;
    /// <summary>
    /// 周
    /// </summary>
    public List<HistoryRankListData> RankWeek;
}
[System.Serializable]
public class HistoryRankListData
{
    public List<HistoryRankPlayerData> RankList;
    /// <summary>
    /// 时间
    /// </summary>
    public string RankCycle;
    /// <summary>
    /// 领取状态
    /// </summary>
    public int Status;
    /// <summary>
    /// The current user's entry is kept apart from RankList and lacks the money and mID fields that
    /// listed players carry.
    /// </summary>
    public HistoryRankUserData RankUser;
}
[System.Serializable]
public class HistoryRankPlayerData
{
    public string UserId;
    public string Name;
    public string Avatar;
    public int Index;
    public int Score;
    public int money;
    public int mID;
}

[System.Serializable]
public class HistoryRankUserData
{
    public string UserId;
    public string Name;
    public string Avatar;
    public int Index;
    public int Score;
}
