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

    /// <summary>
    /// Going to the background saves the client data (its LastQuitTime, LastOfflineTime), so what
    /// changed since the last save, such as a new day's wheel spins, is read back at the next start.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            UIToolsTip.Instance.UpdateGameData();
        }
    }
}
