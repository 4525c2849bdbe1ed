/// <summary>
/// Shape of the highlight GuideController.Guide draws around its targets.
/// </summary>
public enum GuideType
{
    Rect
}
