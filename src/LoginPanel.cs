/*
 * Builds the login controls in code and reuses a saved token when there is one. Each sign-in path
 * turns the buttons off, and ShowMessage turns them back on after a failure. A successful sign-in
 * runs one chain of requests, each started by the previous callback: version check, user data, two
 * config requests polled by WaitConfig, saved game data, client game data, then channel advert and
 * three ranking requests. GameStart.IsLoading stays set for the whole chain, and the last callback
 * builds the main screen and destroys the login canvas.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SignInWithApple;
using UnityEngine.UI;

/// <summary>
/// Login screen and loading: a saved token is reused, otherwise the player signs in as a guest,
/// with WeChat or with Apple. Then it loads what the menu reads and builds the main screen.
/// </summary>
public class LoginPanel : MonoBehaviour
{
    Button GuestBtn;
    Button WXBtn;
    Button AppleBtn;
    Text MessageTxt;

    /// <summary>
    /// SignInWithApple is added here because OnClickAppleBtn fetches it with GetComponent.
    /// </summary>
    void Awake()
    {
        GuestBtn = CreateButton("GuestBtn", "游客登录");
        GuestBtn.onClick.AddListener(OnClickGuestBtn);
        WXBtn = CreateButton("WXBtn", "微信登录");
        WXBtn.onClick.AddListener(OnClickWXBtn);
        AppleBtn = CreateButton("AppleBtn", "Apple登录");
        AppleBtn.onClick.AddListener(OnClickAppleBtn);
        MessageTxt = CreateText(transform, "MessageTxt", "");
        gameObject.AddComponent<SignInWithApple>();
    }

    void Start()
    {
        // With a token loading starts at once; if the server refuses it, ClientNET's reload of
        // LoginScene makes GameStart delete it, so the next screen shows the buttons.
        if (PlayerPrefs.HasKey("Token"))
        {
            ClientNET.Instance.Token = PlayerPrefs.GetString("Token");
            StartLoading();
        }
    }

    Button CreateButton(string name, string label)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform, false);
        go.AddComponent<Image>();
        CreateText(go.transform, "Text", label);
        return go.AddComponent<Button>();
    }

    Text CreateText(Transform parent, string name, string text)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        Text txt = go.AddComponent<Text>();
        txt.text = text;
        return txt;
    }

    void SetButtons(bool interactable)
    {
        GuestBtn.interactable = interactable;
        WXBtn.interactable = interactable;
        AppleBtn.interactable = interactable;
    }

    #region 登录
    void OnClickGuestBtn()
    {
        // The buttons stay off until a failure reaches ShowMessage; a successful sign-in keeps
        // them off.
        SetButtons(false);
        ClientNET.Instance.AnonymousLoginRequest(TalkingDataGA.GetDeviceId(), CallLoginBack);
    }

    void OnClickWXBtn()
    {
        SetButtons(false);
        LanberelPlugins.Social.Authorize(LanberelPlugins.Platform.WEIXIN, (code, appid) =>
        {
            // An empty code or appid counts as a failed authorization and never reaches the
            // server.
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(appid))
            {
                ShowMessage("拉取微信授权失败，请稍后再试！");
                return;
            }
            ClientNET.Instance.WXLoginRequest(code, appid, CallLoginBack);
        });
    }

    void OnClickAppleBtn()
    {
        SetButtons(false);
        GetComponent<SignInWithApple>().Login(args =>
        {
            if (!string.IsNullOrEmpty(args.error))
            {
                ShowMessage(args.error);
                return;
            }
            ClientNET.Instance.AppleLoginRequest(args.userInfo.userId, args.userInfo.idToken, CallLoginBack);
        });
    }

    /// <summary>
    /// Shared by the guest, WeChat and Apple paths. With an empty msg and code "500", the text
    /// shown is "登录失败：500".
    /// </summary>
    void CallLoginBack(RequestCallBackData backData)
    {
        if (backData.result)
        {
            StartLoading();
        }
        else
        {
            ShowMessage(string.IsNullOrEmpty(backData.msg) ? "登录失败：" + backData.code : backData.msg);
        }
    }

    /// <summary>
    /// The only place that turns the buttons back on.
    /// </summary>
    void ShowMessage(string msg)
    {
        MessageTxt.text = msg;
        SetButtons(true);
    }
    #endregion

    #region 加载
    void StartLoading()
    {
        // Set before the first request, so a LoginScene load during any later step is read as a
        // refused token.
        GameStart.IsLoading = true;
        SetButtons(false);
        MessageTxt.text = "加载中…";
        ClientNET.Instance.CheckVersion(CallCheckVersionBack);
    }

    void LoadFailed(string msg)
    {
        // Cleared so that a later LoginScene load is not taken for a refused token.
        GameStart.IsLoading = false;
        ShowMessage(string.IsNullOrEmpty(msg) ? "加载失败" : msg);
    }

    void CallCheckVersionBack(RequestCallBackData backData)
    {
        if (!backData.result)
        {
            LoadFailed(backData.msg);
            return;
        }
        ClientNET.Instance.RequestUserData(CallUserDataBack);
    }

    void CallUserDataBack(RequestCallBackData backData)
    {
        if (!backData.result)
        {
            LoadFailed(backData.msg);
            return;
        }
        // Cleared first so that WaitConfig waits for fresh config instead of one left from an
        // earlier login.
        HNSingleton<PersonalInfo>.Instance.gameConfig = null;
        ClientNET.Instance.GetCloudConfigRequest();
        ClientNET.Instance.GetGamesModuleInitRequest();
        StartCoroutine(WaitConfig());
    }

    /// <summary>
    /// The two config requests take no callback: each fills its lists at once when it lands.
    /// </summary>
    IEnumerator WaitConfig()
    {
        // Counted down with Time.deltaTime, so it is game time; at 60 frames a second it gives up
        // after about 900 frames.
        float timeout = 15;
        // Ends once gameConfig and these two lists are set; no other list is checked.
        while (HNSingleton<PersonalInfo>.Instance.gameConfig == null
            || HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList == null
            || HNSingleton<PersonalInfo>.Instance.gameConfig.PrizeWheelList == null)
        {
            timeout -= Time.deltaTime;
            if (timeout < 0)
            {
                LoadFailed("获取游戏配置失败");
                yield break;
            }
            yield return null;
        }
        ClientNET.Instance.GetPlayerSaveGameDatas(CallSaveGameDatasBack);
    }

    void CallSaveGameDatasBack(RequestCallBackData backData)
    {
        // Unlike the other callbacks, failure here is a non-empty code, not a false result.
        if (!string.IsNullOrEmpty(backData.code))
        {
            LoadFailed(backData.msg);
            return;
        }
        HNSingleton<PersonalInfo>.Instance.GetClientGameData(backData.param);
        ClientNET.Instance.RequestGetClientGameData(CallClientGameDataBack);
    }

    void CallClientGameDataBack(RequestCallBackData backData)
    {
        // This request alone hands a 401 back instead of reloading LoginScene.
        if (backData.code == "401")
        {
            // IsLoading is still set, so GameStart deletes the token when this scene loads.
            SceneManager.LoadScene("LoginScene");
            return;
        }
        if (!backData.result)
        {
            LoadFailed(backData.msg);
            return;
        }
        // A param that is not a string becomes null and is read as a first login.
        ReadClientGameData(backData.param as string);
        ClientNET.Instance.RequestChannelAdvert(ConfigParameters.instance.CurChannel, CallChannelAdvertBack);
    }

    /// <summary>
    /// Reads back what UIToolsTip.UpdateGameData saved; nothing saved means a first login. Level
    /// and RedBagCount come from the server's user data, LastOfflineTime from the LoginTime module.
    /// </summary>
    void ReadClientGameData(string content)
    {
        PersonalInfo info = HNSingleton<PersonalInfo>.Instance;
        if (string.IsNullOrEmpty(content))
        {
            // With nothing saved only IsFirstLogin changes; every other field keeps its current
            // value.
            info.IsFirstLogin = true;
            return;
        }
        ClientGameData data = DataManipulation.LoadString(content);
        info.IsFirstLogin = data.IsFirstLogin;
        info.ADCount = data.ADCount;
        UIToolsTip.SetString(data.LuckPrizeWheelCount, out info.LuckPrizeWheelCount);
        info.MaxScore = data.MaxScore;
        UIToolsTip.SetString(data.curExp, out info.curExp);
        info.PlayerAddress = data.PlayerAddress;
        UIToolsTip.SetString(data.PrizeWheelCount, out info.PrizeWheelCount);
        info.RotatePropCount = data.RotatePropCount;
        info.RefreshPropCount = data.RefreshPropCount;
        info.RealName = data.RealName;
        info.PhoneNum = data.PhoneNum;
        info.Address = data.Address;
        UIToolsTip.SetString(data.RedPerGame, out info.RedPerGame);
        info.MusicIsOn = data.MusicIsOn;
        info.SoundIsOn = data.SoundIsOn;
        info.ShokIsOn = data.ShokIsOn;
        info.CurHealth = data.CurHealth;
        info.LastQuitTime = data.LastQuitTime;
        info.HealthADCeiling = data.HealthADCeiling;
        info.ShowRewardCount = data.ShowRewardCount;
        info.ShowIntersitialCount = data.ShowIntersitialCount;
        info.ShowFullAdCount = data.ShowFullAdCount;
        info.ShowNativeCount = data.ShowNativeCount;
        info.PrizeWheelSaveDatas = data.PrizeWheelSaveDatas;
        info.OnlineReceiveList = data.OnlineReceiveList;
    }

    void CallChannelAdvertBack(RequestCallBackData backData)
    {
        // The result is ignored here and in the next two callbacks: the chain goes on either way.
        ClientNET.Instance.RequestRankPool(CallRankPoolBack);
    }

    void CallRankPoolBack(RequestCallBackData backData)
    {
        ClientNET.Instance.RequestUserRankingList(CallUserRankingListBack);
    }

    void CallUserRankingListBack(RequestCallBackData backData)
    {
        ClientNET.Instance.RequestLastRanking(CallLastRankingBack);
    }

    void CallLastRankingBack(RequestCallBackData backData)
    {
        // Cleared before the login canvas is destroyed, so later LoginScene loads are not read as
        // refused tokens.
        GameStart.IsLoading = false;
        // The main screen: the controllers on GameController, the menu and the overlays on its UICanvas.
        GameObject gameController = new GameObject("GameController");
        GameObject canvas = GameStart.CreateCanvas("UICanvas");
        canvas.transform.SetParent(gameController.transform, false);
        gameController.AddComponent<GameController>();
        GameObject menu = new GameObject("UIManager");
        menu.transform.SetParent(canvas.transform, false);
        // The menu's red dots: the first child of their buttons.
        foreach (string btn in new[] { "SigninBtn", "LucktWheelBtn", "TaskBtn", "CDPackBtn", "RankBtn", "SmallRankBtn" })
        {
            GameObject dot = new GameObject("Reddot");
            dot.transform.SetParent(menu.transform.Find(btn), false);
            dot.AddComponent<Image>();
        }
        menu.AddComponent<UIManager>();
        AddUI<GreatAnim>("GreatAnim", canvas.transform);
        AddUI<RedBagMoveAnim>("RedBagMoveAnim", canvas.transform);
        // After the menu: its OnEnable would otherwise hide the red-pack button before OnlineRedControl has read the config.
        gameController.AddComponent<HealthController>();
        gameController.AddComponent<OnlineController>();
        gameController.AddComponent<OnlineRedControl>();
        // The parent is the LoginCanvas GameStart made, so this panel goes with it.
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Adds a component of type T on a new object under parent; layout stays at the defaults.
    /// </summary>
    void AddUI<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<T>();
    }
    #endregion
}
