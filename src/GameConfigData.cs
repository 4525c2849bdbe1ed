/*
 * Bundles configuration tables as public lists of record types, so a complete configuration set is
 * held and passed around as one object.
 */
using System.Collections.Generic;

public class GameConfigData
{
    public List<SystemConstantData> SystemConstantList;
    public List<SystemLevelData> SystemLevelList;
    public List<PrizeWheelData> PrizeWheelList;
    /// <summary>
    /// Nested lists group the task entries into separate inner lists instead of one flat table.
    /// </summary>
    public List<List<DailyNewPlayerDayTask>> DailyNewPlayerDayTaskList;
    public List<DaySignData> DaySignList;
    public List<OnlineRedData> OnlineRedList;
    public List<FamilyGetData> FamilyGetList;
    public List<List<int>> GamesDifficultList;
    public List<GamesTreePackData> GamesTreePackList;
    public List<DifficultPointData> DifficultPoint;
    public List<int> RankReward;
}
