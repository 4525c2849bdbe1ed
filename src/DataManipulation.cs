using Newtonsoft.Json;

/// <summary>
/// The text form of ClientGameData sent to and read back from the server: JSON.
/// </summary>
public static class DataManipulation
{
    public static string SaveString(ClientGameData data)
    {
        return JsonConvert.SerializeObject(data);
    }

    public static ClientGameData LoadString(string str)
    {
        return JsonConvert.DeserializeObject<ClientGameData>(str);
    }
}
