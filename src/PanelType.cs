/// <summary>
/// The panel an interstitial or native ad shows over; it names the ad analytics events.
/// </summary>
public enum PanelType
{
    MainOnlinePack,
    Getphysical,
    Lucky_draw_props,
    Game_Settlement,
    UserInfo
}
