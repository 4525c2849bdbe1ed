using UnityEngine;

/// <summary>
/// AddDifficultPointData stores a list of these as gameConfig.DifficultPoint.
/// </summary>
[System.Serializable]
public class DifficultPointData
{
    /// <summary>
    /// 难度点
    /// </summary>
    public int id;
    /// <summary>
    /// 难度点变化数值
    /// </summary>
    public int LevelPoint;
}
