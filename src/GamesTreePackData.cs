/// <summary>
/// A red-pack tree row (gameConfig.GamesTreePackList); nothing fills or reads its fields.
/// </summary>
[System.Serializable]
public class GamesTreePackData
{
}
