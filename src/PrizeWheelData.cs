/// <summary>
/// A slot of the prize wheel (GamesModuleInit's DailyLucky).
/// </summary>
[System.Serializable]
public class PrizeWheelData
{
    public int id;
    /// <summary>
    /// Shards needed to complete this prize.
    /// </summary>
    public int num;
    /// <summary>
    /// Amount won when the wheel stops here.
    /// </summary>
    public int fnum;
    public string name;
    /// <summary>
    /// Icon kind (Texture/PrizeWheel/type_N).
    /// </summary>
    public int type;
}
