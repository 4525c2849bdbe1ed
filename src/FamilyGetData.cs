/// <summary>
/// A row of GamesModuleInit's FamilyGet; the game keeps the list in gameConfig.FamilyGetList but reads none of its fields.
/// </summary>
[System.Serializable]
public class FamilyGetData
{
}
