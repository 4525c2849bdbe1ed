/// <summary>
/// A condition of a withdrawal tier (sign, level, ads, fiends_level): current against condition.
/// </summary>
[System.Serializable]
public class WithdrawCondition
{
    public string name;
    public int current;
    public int condition;
}
