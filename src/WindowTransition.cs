using DG.Tweening;
using UnityEngine;

/// <summary>
/// A panel's open and close tween: it grows from nothing when added and shrinks away, then hides,
/// when removed.
/// </summary>
public class WindowTransition : MonoBehaviour
{
    private const float Duration = 0.3f;

    public void OnWindowAdded()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, Duration);
    }

    public void OnWindowRemove()
    {
        transform.DOScale(Vector3.zero, Duration).OnComplete(() => gameObject.SetActive(false));
    }
}
