using UnityEngine;

/// <summary>
/// Click throttle: after an accepted click, further clicks are refused for a while (game time).
/// </summary>
public class InputManager : MonoBehaviour
{
    private static InputManager _instance;
    public static InputManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("InputManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<InputManager>();
            }
            return _instance;
        }
    }

    private float blockedUntil;

    /// <summary>
    /// True when input is allowed; then, if block is set, input is refused for the next seconds.
    /// </summary>
    public bool canInput(float seconds, bool block)
    {
        if (Time.time < blockedUntil)
        {
            return false;
        }
        if (block)
        {
            blockedUntil = Time.time + seconds;
        }
        return true;
    }
}
