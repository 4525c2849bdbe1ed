/// <summary>
/// Serializable record of a user's identity, level, counters and registration time held as an int.
/// </summary>
[System.Serializable]
public class UserData
{
    public int Level;
    public string UserId;
    public string Name;
    public string Avatar;
    public int Red;
    public int VideoCount;
    public int InviteFriends;
    public int RegisterTime;
}
