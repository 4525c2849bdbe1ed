/// <summary>
/// A completed invite of a RecruitData task; status 0 means its reward is not yet taken.
/// </summary>
[System.Serializable]
public class GroupInviteDone
{
    public int status;
}
