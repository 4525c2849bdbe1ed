/// <summary>
/// The reply of a withdrawal: its order and the red balance left.
/// </summary>
[System.Serializable]
public class PersonCenterUserInfo
{
    public string orderID;
    public int gold;
}
