/// <summary>
/// Serializable record of a reward type, number and value, carrying its GroupInviteDone entries.
/// </summary>
[System.Serializable]
public class RecruitData
{
    public int id;
    public int rewardType;
    public int number;
    public int value1;
    public string notes;
    public System.Collections.Generic.List<GroupInviteDone> group_invite_done;
}
