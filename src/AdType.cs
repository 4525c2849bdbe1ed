/// <summary>
/// The reward an ad code is created for (ClientNET.RequestExpressRewardAd sends it as type).
/// </summary>
public enum AdType
{
    SignsRedpackAd,
    SignsPatch,
    OnlineTimeRedpackAd,
    GetHealthAd,
    LotteryStartAd,
    LotteryPropGet,
    ResurrectionAd
}
