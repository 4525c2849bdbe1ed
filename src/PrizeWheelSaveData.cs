/// <summary>
/// Shards collected toward a prize wheel prize.
/// </summary>
[System.Serializable]
public class PrizeWheelSaveData
{
    public int id;
    public int CurCount;
    public int MaxCount;
}
