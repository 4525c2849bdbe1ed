/// <summary>
/// UIToolsTip.OpenDialog's kinds; AutoCloseCover opens even over a showing dialog.
/// </summary>
public enum DialogType
{
    OK,
    OKCancel,
    AutoClose,
    AutoCloseCover
}
