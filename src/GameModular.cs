/// <summary>
/// Keys of the modules saved with ClientNET.RequestSaveGameData and read by PersonalInfo.GetClientGameData.
/// </summary>
public enum GameModular
{
    Singin,
    CDPack,
    Task,
    LoginTime,
    Rank
}
