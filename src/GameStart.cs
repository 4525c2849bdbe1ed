using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes are not written, so this builds what LoginScene held: the objects kept across
/// scenes (made once) and the login screen.
/// </summary>
public static class GameStart
{
    /// <summary>
    /// Set while the loading calls run. ClientNET answers a 401 by loading LoginScene, so a load
    /// that comes meanwhile means the server refused the token.
    /// </summary>
    public static bool IsLoading;

    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeLoad()
    {
        IsLoading = false;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "LoginScene")
        {
            return;
        }
        if (IsLoading)
        {
            IsLoading = false;
            PlayerPrefs.DeleteKey("Token");
        }
        if (ClientNET.Instance == null)
        {
            CreatePersistentObjects();
        }
        GameObject canvas = CreateCanvas("LoginCanvas");
        GameObject panel = new GameObject("LoginPanel");
        panel.transform.SetParent(canvas.transform, false);
        panel.AddComponent<LoginPanel>();
    }

    static void CreatePersistentObjects()
    {
        new GameObject("ClientNET").AddComponent<ClientNET>();

        // UIToolsTip sizes itself from its RectTransform in Awake and looks for its Mask in Start.
        GameObject tip = CreateCanvas("UIToolsTip");
        tip.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 720f * Screen.height / Screen.width);
        GameObject mask = new GameObject("Mask");
        mask.transform.SetParent(tip.transform, false);
        mask.AddComponent<Image>();
        tip.AddComponent<UIToolsTip>();

        GameObject music = new GameObject("BackgroundMusic");
        music.AddComponent<AudioSource>();
        music.AddComponent<BackgroundMusic>();

        Loom.Instance();
        new GameObject("UmengAndroidLifeCycleCallBack").AddComponent<UmengAndroidLifeCycleCallBack>();
    }

    /// <summary>
    /// A screen-space canvas scaled from the 720x1280 layout.
    /// </summary>
    public static GameObject CreateCanvas(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<Canvas>();
        go.AddComponent<CanvasScaler>();
        go.AddComponent<SetCavansScale>();
        return go;
    }
}
