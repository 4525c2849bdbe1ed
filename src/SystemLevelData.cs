/// <summary>
/// A row of CloudConfig's SystemLevel: the experience needed to leave Level.
/// </summary>
[System.Serializable]
public class SystemLevelData
{
    public int Level;
    public int UpgradeCosts;
}
