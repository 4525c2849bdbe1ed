/// <summary>
/// Build settings.
/// </summary>
public class ConfigParameters
{
    public static ConfigParameters instance = new ConfigParameters();

    /// <summary>
    /// The build's channel name, sent as source and channel.
    /// </summary>
    public string CurChannel = "official";
}
