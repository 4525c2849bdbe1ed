/// <summary>
/// The ad code created before a rewarded video (ClientNET.RequestExpressRewardAd), checked and reported after it.
/// </summary>
[System.Serializable]
public class ExpressRewardAdData
{
    public string code;
    public string reward_name;
    public string reward_amount;
    public string user_id;
    public string extra;
}
