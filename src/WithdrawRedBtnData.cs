using System.Collections.Generic;

/// <summary>
/// A withdrawal tier.
/// </summary>
[System.Serializable]
public class WithdrawRedBtnData
{
    public int id;
    /// <summary>
    /// In hundredths of a yuan.
    /// </summary>
    public int money;
    /// <summary>
    /// 1 available.
    /// </summary>
    public int status;
    /// <summary>
    /// 3 unlimited.
    /// </summary>
    public int type;
    public int prerequisites_id;
    public int video_coin;
    /// <summary>
    /// 0 paid at once, otherwise reviewed first.
    /// </summary>
    public int is_review;
    public List<WithdrawCondition> condition;
}
