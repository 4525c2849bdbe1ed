/// <summary>
/// Saved state of a novice task.
/// </summary>
[System.Serializable]
public class DailyNewPlayerDayTaskSave
{
    public int Id;
    public int day;
    public int RewardType;
    public int TaskTarget;
    /// <summary>
    /// 1 pending, 2 claimed.
    /// </summary>
    public int isReceive;
}
