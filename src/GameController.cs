using UnityEngine;

/// <summary>
/// The main screen's root. Every panel loads under UICanvas, its child canvas.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;
    public Canvas UICanvas;

    private void Awake()
    {
        instance = this;
        if (UICanvas == null)
        {
            UICanvas = transform.Find("UICanvas").GetComponent<Canvas>();
        }
    }
}
