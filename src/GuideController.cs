/*
 * Draws the guide overlay: Guide lazily builds one dimming mask under the given canvas and up to
 * two highlight images inside it, then moves and sizes each highlight onto its target. Hide only
 * switches the mask off, which hides the highlights with it, and later calls reuse the same
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dims the canvas with "GuideMask" and lays a highlight ("Highlight1", "Highlight2") over each
/// target, at its position and size.
/// </summary>
public class GuideController : MonoBehaviour
{
    /// <summary>
    /// The highlight's shape; Rect takes the target's own rectangle.
    /// </summary>
    public GuideType guideType;
    private GameObject mask;
    private RectTransform[] highlights = new RectTransform[2];

    public void Guide(Canvas canvas, RectTransform target, RectTransform target2, GuideType type)
    {
        guideType = type;
        // Built once; later calls reuse it, still under the canvas of the first call.
        if (mask == null)
        {
            mask = new GameObject("GuideMask");
            mask.transform.SetParent(canvas.transform, false);
            mask.AddComponent<Image>().color = new Color(0, 0, 0, 0.6f);
            RectTransform rect = mask.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }
        mask.SetActive(true);
        // As last sibling the mask draws over everything else on that canvas.
        mask.transform.SetAsLastSibling();
        Highlight(0, target);
        Highlight(1, target2);
    }

    private void Highlight(int index, RectTransform target)
    {
        if (highlights[index] == null)
        {
            GameObject go = new GameObject("Highlight" + (index + 1));
            go.transform.SetParent(mask.transform, false);
            go.AddComponent<Image>();
            highlights[index] = go.GetComponent<RectTransform>();
        }
        // A null target hides its slot, so a single target leaves one highlight.
        highlights[index].gameObject.SetActive(target != null);
        if (target != null)
        {
            highlights[index].position = target.position;
            // sizeDelta matches the visible size only when the anchors meet at a point.
            highlights[index].sizeDelta = target.sizeDelta;
        }
    }

    public void Hide()
    {
        if (mask != null)
        {
            mask.SetActive(false);
        }
    }
}
