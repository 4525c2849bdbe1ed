/// <summary>
/// Serializable record holding a DaySignTimes count, two integer values and free-text notes.
/// </summary>
[System.Serializable]
public class DaySignData
{
    public int DaySignTimes;
    public int Value1;
    public int Value2;
    public string Notes;
}
