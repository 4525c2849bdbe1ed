using System;

/// <summary>
/// One dialog for GTDialog.OnInit, built by UIToolsTip.OpenDialog.
/// </summary>
public class DialogInfo
{
    public DialogType type;
    public string text;
    public Action<DialogButton> btnOnclickEvent;
    public string titleTxt;
}
