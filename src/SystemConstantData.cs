/// <summary>
/// A row of CloudConfig's SystemConstant: a named constant with up to two values.
/// </summary>
[System.Serializable]
public class SystemConstantData
{
    public string constant;
    public int value1;
    public int value2;
}
