/// <summary>
/// The dialog button a DialogInfo.btnOnclickEvent is called with.
/// </summary>
public enum DialogButton
{
    OK,
    Cancel
}
