/// <summary>
/// An online-time red pack of GamesModuleInit's OnlineRed.
/// </summary>
[System.Serializable]
public class OnlineRedData
{
    public int OnlineRed;
    /// <summary>
    /// Extra amount when claimed with an ad.
    /// </summary>
    public int OnlineAddition;
    /// <summary>
    /// Seconds online before it can be claimed.
    /// </summary>
    public int OnlineTime;
}
