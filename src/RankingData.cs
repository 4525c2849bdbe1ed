using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 排行数据
/// </summary>
public class RankAllData
{
    /// <summary>
    /// 总排行榜
    /// </summary>
    public RankingData RankTotal;
    /// <summary>
    /// 周排行榜
    /// </summary>
    public RankingData RankWeek;
    /// <summary>
    /// 日排行榜
    /// </summary>
    public RankingData RankDay;
}


/// <summary>
/// RankUser holds the current player's own entry, kept apart from the RankList entries.
/// </summary>
[System.Serializable]
public class RankingData
{
    public List<RankingUserData> RankList;
    public RankingUserData RankUser;
}
[System.Serializable]
public class RankingUserData
{
    /// <summary>
    /// Score is a string here, while the history records keep Score as an int. Parse it before
    /// comparing or sorting by value.
    /// </summary>
    public string Score;
    /// <summary>
    /// 排行
    /// </summary>
    public int Index;
    /// <summary>
    /// 玩家id
    /// </summary>
    public string UserId;
    /// <summary>
    /// 玩家名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 头像
    /// </summary>
    public string Avatar;
}
/// <summary>
/// 更新成绩返回数据
/// </summary>
[System.Serializable]
public class UpdateUserScoreData
{
    /// <summary>
    /// 总参与人数
    /// </summary>
    public int TotalNumber;
    /// <summary>
    /// 个人总排名
    /// </summary>
    public int TotalUserRank;
    /// <summary>
    /// 个人周排名
    /// </summary>
    public int WeekUserRank;
    /// <summary>
    /// 个人日排名
    /// </summary>
    public int DayUserRank;
    /// <summary>
    /// 个人总的最高分
    /// </summary>
    public int TotalUserBestScore;
}
