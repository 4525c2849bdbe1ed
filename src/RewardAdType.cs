/// <summary>
/// What a rewarded video is watched for; it names the reward analytics events and is reported with the ad.
/// </summary>
public enum RewardAdType
{
    DailyReceive,
    Onlinepack,
    MainOnlinePack,
    Getphysical,
    Turntable,
    Lucky_draw_packet,
    Lucky_draw_props,
    Game_Settlement
}
