/// <summary>
/// A completed invite of a RecruitData task; status 1 means its reward can be claimed, 0 that it was.
/// </summary>
[System.Serializable]
public class GroupInviteDone
{
    public int status;
}
