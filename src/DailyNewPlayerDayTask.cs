/// <summary>
/// A novice task of GamesModuleInit's DailyNewPlayerTask.
/// </summary>
[System.Serializable]
public class DailyNewPlayerDayTask
{
    public int Id;
    public int Day;
    /// <summary>
    /// Counter the target is checked against: 1 level, 2 ads watched, 3 prize wheel spins, 4 red balance.
    /// </summary>
    public int RewardType;
    public int TaskTarget;
    /// <summary>
    /// Progress added to TaskData.TaskSchedule when claimed.
    /// </summary>
    public int Reward;
    public string RewardNote;
}
