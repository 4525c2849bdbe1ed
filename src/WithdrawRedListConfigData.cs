using System.Collections.Generic;

/// <summary>
/// A group of withdrawal tiers, shown as one WithdrawBtn.
/// </summary>
[System.Serializable]
public class WithdrawRedListConfigData
{
    public List<WithdrawRedBtnData> data;
}
