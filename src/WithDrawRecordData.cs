/// <summary>
/// A withdrawal record; status 0 failed, 1 applied, 2 paid; money in hundredths of a yuan.
/// </summary>
[System.Serializable]
public class WithDrawRecordData
{
    public string created_at;
    public string msg;
    public int status;
    public int money;
}
