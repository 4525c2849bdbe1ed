using System.Collections.Generic;

/// <summary>
/// The withdrawal tiers and the player's video coins.
/// </summary>
[System.Serializable]
public class WithdrawRedListData
{
    public int video_coin;
    public List<WithdrawRedListConfigData> config;
}
