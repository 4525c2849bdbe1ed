using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 排行池
/// </summary>
[System.Serializable]
public class RankPoolAllData
{
    /// <summary>
    /// 周
    /// </summary>
    public RankPoolData Week;
    /// <summary>
    /// 日
    /// </summary>
    public RankPoolDayData Day;
}
/// <summary>
/// 周
/// </summary>
[System.Serializable]
public class RankPoolData
{
    /// <summary>
    /// 配置表
    /// </summary>
    public List<RankPoolConfigData> config;
    /// <summary>
    /// 当前奖池金额
    /// </summary>
    public int CurrentPoolYuan;
}
/// <summary>
/// Week entries pair a rank id with a coefficient, next to the pool total CurrentPoolYuan. Day
/// entries carry a fixed money amount per id instead.
/// </summary>
[System.Serializable]
public class RankPoolConfigData
{
    /// <summary>
    /// 排行
    /// </summary>
    public int id;
    public int coefficient;
}
/// <summary>
/// 日
/// </summary>
[System.Serializable]
public class RankPoolDayData
{
    public List<RankPoolDayConfigData> config;
}
/// <summary>
/// Day rewards are fixed amounts per rank id, with no pool total.
/// </summary>
[System.Serializable]
public class RankPoolDayConfigData
{
    public int id;
    public int money;
}
