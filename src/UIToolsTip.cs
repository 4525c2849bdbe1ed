/*
 * A singleton that stays alive across scenes and holds shared UI helpers: queued dialog popups,
 * conversions between screen pixels and the canvas's reference size, experience and level-up
 * bookkeeping, avatar download, throttled upload of saved player data, ad gating driven by config
 * constants, and the WeChat login flow. Awake publishes Instance and caches the canvas-scaled
 * screen size. Other code can use Instance only after this object has woken. Counters such as
 * experience live in PersonalInfo as base64 strings and change only through the static GetString,
 * SetString, AddString and LessString helpers at the bottom. Server replies arrive through
 * callbacks, which refresh the UI or open dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using LanberelPlugins;
using Newtonsoft.Json;
using UnityEngine.UI;

public class UIToolsTip : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so if more than one of these wakes, the last one wins.
    /// </summary>
    public static UIToolsTip Instance;
    [HideInInspector]
    public int curSceenWidth;
    [HideInInspector]
    public int curScreenHeight;
    Transform MaskImg;
    private void Awake()
    {
        Instance = this;
        // Both values are in canvas units: the screen size multiplied by the RectTransform height
        // over Screen.height, so the height matches the canvas and the width keeps the screen's
        // aspect ratio.
        curSceenWidth = getScreenWidth();
        curScreenHeight = getScreenHeight();
        Loom.Instance();
        // Keeps this object through scene loads, so Instance stays valid after CallLoginBack loads
        // LoginScene.
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        // Needs a direct child named Mask; without it Find returns null and the next line throws.
        MaskImg = transform.Find("Mask");
        MaskImg.gameObject.SetActive(false);
    }


    #region 弹窗
    public DialogInfo curDialogInfo;
    /// <summary>
    /// Set true each time a dialog is created; while it stays true, non-cover dialogs only wait in
    /// the queue.
    /// </summary>
    public bool isShow;
    public bool dialogHasOpened;
    /// <summary>
    /// Dialogs wait here in first-in, first-out order.
    /// </summary>
    public Queue<DialogInfo> DiallogInfoQueue = new Queue<DialogInfo>();
    public void OpenDialog(DialogType type, string text, Action<DialogButton> clickBack = null, string titleTxt = "")
    {
        DialogInfo dialogInfo = new DialogInfo();
        dialogInfo.type = type;
        dialogInfo.text = text;
        dialogInfo.btnOnclickEvent = clickBack;
        dialogHasOpened = true;
        dialogInfo.titleTxt = titleTxt;

        // AutoCloseCover skips the queue and is created at once, even on top of a dialog already
        // showing.
        if (type != DialogType.AutoCloseCover)
        {
            //添加到队列
            DiallogInfoQueue.Enqueue(dialogInfo);
            // While a dialog is showing, the new one waits in the queue until that one closes.
            if (isShow)
            {
                return;
            }
            // Dequeue returns the oldest waiting entry; when the queue was empty before the
            // Enqueue above, that is the entry just added.
            dialogInfo = DiallogInfoQueue.Dequeue();
        }

        isShow = true;

        Transform dialog = null;
        // The prefab is chosen from the type argument, while OnInit below receives the dequeued
        // info.
        switch (type)
        {
            case DialogType.OK:
                dialog = HNSingleton<ResourceLoader>.Instance.Load("UI/DialogOK", transform).transform;
                dialog.transform.localScale = Vector3.one;
                break;
            case DialogType.OKCancel:
                dialog = HNSingleton<ResourceLoader>.Instance.Load("UI/DialogOKCancel", transform).transform;
                dialog.transform.localScale = Vector3.one;
                break;
            case DialogType.AutoClose:
                dialog = HNSingleton<ResourceLoader>.Instance.Load("UI/DialogAutoClose", transform).transform;
                dialog.transform.localScale = Vector3.one;
                break;
            case DialogType.AutoCloseCover:
                // Loads the same prefab as AutoClose; the two types differ only in the queue
                // handling above.
                dialog = HNSingleton<ResourceLoader>.Instance.Load("UI/DialogAutoClose", transform).transform;
                dialog.transform.localScale = Vector3.one;
                break;
            // For any other type no prefab loads, dialog stays null, and the AddComponent call
            // below throws.
            default:
                Debug.Log("OpenDialog 3333333");
                break;
        }
        // A GTDialog is added to the loaded prefab at runtime and receives the text, title and
        // click callback.
        dialog.gameObject.AddComponent<GTDialog>().OnInit(dialogInfo);
    }
    #endregion
    #region 屏幕分辨率自适应
    public int getScreenWidth()
    {
        // Example: canvas height 1280 on a 1080x2340 screen gives a scale of about 0.547, so the
        // result is ceil(590.77) = 591.
        float scale_x = GetComponent<RectTransform>().sizeDelta.y / Screen.height;
        return Mathf.CeilToInt(Screen.width * scale_x);
    }
    public int getScreenHeight()
    {
        float scale_x = GetComponent<RectTransform>().sizeDelta.y / Screen.height;
        // Mathematically this is the canvas height rounded up, because Screen.height cancels out.
        return Mathf.CeilToInt(Screen.height * scale_x);
    }
    public int getScreen2Pixel(int org)
    {
        // Converts screen pixels to canvas units. For example, 100 px with a 2340 px screen and a
        // 1280 canvas gives ceil(54.7) = 55.
        float scale_x = GetComponent<RectTransform>().sizeDelta.y / Screen.height;
        return Mathf.CeilToInt(org * scale_x);
    }
    public int getScaledSize(int org, bool isY = false)
    {
        float s = 1;
        if (isY)
        {
            // Scales against a fixed 720x1280 reference rather than the canvas. For example, org
            // 100 on a 1080-wide screen gives 150.
            s = Screen.height / 1280f;
        }
        else
        {
            s = Screen.width / 720f;
        }
        return Mathf.CeilToInt(org * s);
    }
    public int getPixel2Screen(int org)
    {
        RectTransform t = GetComponent<RectTransform>();
        // Converts canvas units to screen pixels: 55 units gives ceil(100.55) = 101. Both
        // directions round up, so a round trip can drift by one.
        float scale_y = Screen.height / t.sizeDelta.y;
        return Mathf.CeilToInt(org * scale_y);
    }
    /// <summary>
    /// 判定是否是宽屏
    /// </summary>
    /// <returns></returns>
    public bool isWideScreen()
    {
        // Screen.width and Screen.height are ints, so this is integer division: 1080/2340 gives 0
        // and 2340/1080 gives 2. The result is therefore true only when the width is at least the
        // height.
        float rate = Screen.width / Screen.height;
        float rate2 = 0.0f;
        if (rate > rate2)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// 获取适应后的数值
    /// </summary>
    /// <param name="org"></param>
    /// <returns></returns>
    public int getAdaptHeight(int org)
    {
        // Wide screens scale org against a height of 1280, and other screens scale it against a
        // width of 720. For example, org 100 on a 1080x2340 portrait screen gives (100/720)*1080 =
        // 150, and the cast truncates.
        int Out = 0;
        int screen_height = 1280;
        int screen_width = 720;
        if (isWideScreen())
        {
            //宽屏
            Out = (int)((1.0f * org / screen_height) * Screen.height);
        }
        else
        {
            //正常屏
            Out = (int)((1.0f * org / screen_width) * Screen.width);
        }
        return Out;
    }
    #endregion
    #region 玩家等级布局刷新
    /// <summary>
    /// Experience is held base64-encoded, so it is only changed through AddString, GetString and
    /// LessString. The threshold is the UpgradeCosts of the row whose Level matches the current
    /// level. At most one level-up is requested per call, and the cost is subtracted before the
    /// server replies and given back if it refuses. The current level is sent, so the server is
    /// expected to raise it.
    /// </summary>
    public void AddPlayerExp(int exp)
    {
        AddString(exp, ref HNSingleton<PersonalInfo>.Instance.curExp);
        // Find returns null when no row matches the current level, and reading UpgradeCosts then
        // throws.
        int lvupexp = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemLevelList.Find(d => d.Level == HNSingleton<PersonalInfo>.Instance.Level).UpgradeCosts;
        // The comparison is strict, so reaching exactly the cost does not level up. For example,
        // 90 + 20 = 110 against a cost of 100 leaves 10 and sends the request.
        if (GetString(ref HNSingleton<PersonalInfo>.Instance.curExp) > lvupexp)
        {
            LessString(lvupexp, ref HNSingleton<PersonalInfo>.Instance.curExp);
            ClientNET.Instance.PlayerLevelUpRequest(HNSingleton<PersonalInfo>.Instance.Level, CallPlayerLevelUpBack);
        }
        // Refreshes the bar at once with the reduced experience, before any server reply.
        UpdateExpSild();
    }
    /// <summary>
    /// Level text and bar are refreshed on success. On failure the level is unchanged, so its cost,
    /// subtracted in AddPlayerExp, is added back.
    /// </summary>
    void CallPlayerLevelUpBack(RequestCallBackData requestCallBack)
    {
        if (requestCallBack.result)
        {
            // Shows whatever Level PersonalInfo holds when the reply arrives.
            UpdateLevelText();
            UpdateExpSild();
        }
        else
        {
            // On failure Level is unchanged, so this lookup finds the same cost that AddPlayerExp
            // subtracted.
            AddString(HNSingleton<PersonalInfo>.Instance.gameConfig.SystemLevelList.Find(d => d.Level == HNSingleton<PersonalInfo>.Instance.Level).UpgradeCosts, ref HNSingleton<PersonalInfo>.Instance.curExp);
            UpdateExpSild();
        }
    }
    void UpdateLevelText()
    {
        // Either panel may be absent from the current scene; each one is updated only when it
        // exists.
        if (UIManager.Instance != null && UIManager.Instance.LevelTxt != null)
        {
            UIManager.Instance.LevelTxt.text = "等级：" + HNSingleton<PersonalInfo>.Instance.Level.ToString();
        }
        if (GamePlay.Instance != null && GamePlay.Instance.LevelTxt != null)
        {
            GamePlay.Instance.LevelTxt.text = "等级：" + HNSingleton<PersonalInfo>.Instance.Level.ToString();
        }
    }
    void UpdateExpSild()
    {
        float lvupexp = 0;
        if (UIManager.Instance != null && UIManager.Instance.ExpBar != null)
        {

            lvupexp = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemLevelList.Find(data => data.Level == HNSingleton<PersonalInfo>.Instance.Level).UpgradeCosts;
            // lvupexp is a float, so this is float division. For example, 10 experience against a
            // cost of 100 fills the bar to 0.1.
            UIManager.Instance.ExpBar.fillAmount = GetString(ref HNSingleton<PersonalInfo>.Instance.curExp) / lvupexp;
        }
        if (GamePlay.Instance != null && GamePlay.Instance.ExpBar != null)
        {
            lvupexp = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemLevelList.Find(data => data.Level == HNSingleton<PersonalInfo>.Instance.Level).UpgradeCosts;
            GamePlay.Instance.ExpBar.fillAmount = GetString(ref HNSingleton<PersonalInfo>.Instance.curExp) / lvupexp;
        }
    }
    #endregion
    #region 获取微信头像
    public IEnumerator GetImage(string _url, Image _head)
    {
        // Runs as a coroutine. A null image ends it, while an empty url or a download error falls
        // back to the default user icon.
        if (_head == null)
        {
            yield break;
        }
        if (string.IsNullOrEmpty(_url))
        {
            _head.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/UserIcon/UserIcon");
        }
        else
        {
            using (UnityWebRequest www = UnityWebRequest.Get(_url))
            {
                yield return www.SendWebRequest();
                if (www.error != null)
                {
                    _head.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/UserIcon/UserIcon");
                    Debug.Log(www.error);
                }
                else
                {
                    // The cache is checked only after the download, so a cached url is still
                    // fetched, but its stored sprite is reused.
                    if (HNSingleton<ResourceLoader>.Instance.spriteDic.ContainsKey(_url))
                    {
                        _head.sprite = HNSingleton<ResourceLoader>.Instance.spriteDic[_url];
                    }
                    else
                    {
                        int width = 1920;
                        int height = 1080;
                        byte[] results = www.downloadHandler.data;
                        // Texture2D.LoadImage replaces the constructor size with the image's own
                        // size, and the sprite rect below uses the loaded width and height.
                        Texture2D texture = new Texture2D(width, height);
                        texture.LoadImage(results);
                        yield return new WaitForSeconds(0.01f);
                        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        // Cached by url, so later calls for the same avatar share this sprite.
                        HNSingleton<ResourceLoader>.Instance.spriteDic[_url] = sprite;
                        _head.sprite = sprite;
                        yield return new WaitForSeconds(0.01f);
                        // Frees assets that are no longer referenced after the new texture is
                        // created.
                        Resources.UnloadUnusedAssets();
                    }
                }
            }
        }
    }
    #endregion


    /// <summary>
    /// Time of the last upload in GetNowTimeInt units. It starts at 0, so the first call uploads
    /// unless the clock reads below 20.
    /// </summary>
    int lastUpdata;
    public void UpdateGameData()
    {
        // Throttle: calls within 20 units of the last upload return without sending.
        if (TimeManager.GetNowTimeInt() - lastUpdata < 20)
        {
            return;
        }
        lastUpdata = TimeManager.GetNowTimeInt();

        // Base64 counters are decoded to plain ints with GetString before serializing. The other
        // fields are passed as PersonalInfo holds them.
        ClientGameData clientGameData = new ClientGameData
        {
            Level = HNSingleton<PersonalInfo>.Instance.Level,
            ADCount = HNSingleton<PersonalInfo>.Instance.ADCount,
            IsFirstLogin = HNSingleton<PersonalInfo>.Instance.IsFirstLogin,
            LuckPrizeWheelCount = GetString(ref HNSingleton<PersonalInfo>.Instance.LuckPrizeWheelCount),
            RedBagCount = HNSingleton<PersonalInfo>.Instance.RedBagCount,
            MaxScore = HNSingleton<PersonalInfo>.Instance.MaxScore,
            LastOfflineTime = TimeManager.GetNowTimeDayInt(),
            curExp = GetString(ref HNSingleton<PersonalInfo>.Instance.curExp),
            PlayerAddress = HNSingleton<PersonalInfo>.Instance.PlayerAddress,
            PrizeWheelCount = GetString(ref HNSingleton<PersonalInfo>.Instance.PrizeWheelCount),

            RotatePropCount = HNSingleton<PersonalInfo>.Instance.RotatePropCount,
            RefreshPropCount = HNSingleton<PersonalInfo>.Instance.RefreshPropCount,

            RealName = HNSingleton<PersonalInfo>.Instance.RealName,
            PhoneNum = HNSingleton<PersonalInfo>.Instance.PhoneNum,
            Address = HNSingleton<PersonalInfo>.Instance.Address,

            RedPerGame = GetString(ref HNSingleton<PersonalInfo>.Instance.RedPerGame),
            MusicIsOn = HNSingleton<PersonalInfo>.Instance.MusicIsOn,
            SoundIsOn = HNSingleton<PersonalInfo>.Instance.SoundIsOn,
            ShokIsOn = HNSingleton<PersonalInfo>.Instance.ShokIsOn,
            CurHealth = HNSingleton<PersonalInfo>.Instance.CurHealth,
            LastQuitTime = TimeManager.GetNowTimeInt(),
            HealthADCeiling = HNSingleton<PersonalInfo>.Instance.HealthADCeiling,
            ShowRewardCount = HNSingleton<PersonalInfo>.Instance.ShowRewardCount,
            ShowIntersitialCount = HNSingleton<PersonalInfo>.Instance.ShowIntersitialCount,
            ShowFullAdCount = HNSingleton<PersonalInfo>.Instance.ShowFullAdCount,
            ShowNativeCount = HNSingleton<PersonalInfo>.Instance.ShowNativeCount,
            PrizeWheelSaveDatas = HNSingleton<PersonalInfo>.Instance.PrizeWheelSaveDatas,

            OnlineReceiveList = HNSingleton<PersonalInfo>.Instance.OnlineReceiveList,
        };
        string str = DataManipulation.SaveString(clientGameData);
        // Logs the UTF-8 size of the serialized text in kilobytes.
        Debug.Log("开始上传本地数据" + System.Text.Encoding.UTF8.GetByteCount(str) / 1024f + "K");
        // No callback is given, so the upload result is not handled here.
        ClientNET.Instance.RequestUpdateClientGameData(str, null);
    }

    public void OpenWindows(Transform t)
    {
        // Without a Bg child nothing animates.
        Transform bg = t.Find("Bg");
        if (bg != null)
        {
            bg.transform.localScale = Vector3.zero;
            // Pop-in from scale zero: up to 1.2 in 0.4 s, down to 0.8 in 0.2 s, then 1.0 in 0.2 s,
            // 0.8 s in all.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(bg.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f));
            sequence.Append(bg.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.2f));
            sequence.Append(bg.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
        }
    }

    /// <summary>
    /// Raised by CallLoginBack when a successful login belongs to a new user.
    /// </summary>
    public event Action WXAuthorizeClose;
    #region web
    public bool IsShowIntersitialAD()
    {
        if (HNSingleton<PersonalInfo>.Instance == null || HNSingleton<PersonalInfo>.Instance.gameConfig == null)
        {
            return false;
        }
        // Find returns null for a missing constant name, and reading value1 then throws.
        int dailyCeiling = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "DailyPlaqueAdsCeiling").value1;//每日插屏广告上限
        int percentage = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "PlaqueAdsPercentage").value1;//插屏广告衡量百分比
        int openLevel = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "PlaqueAdsOpenLevel").value1;//插屏广告开启条件
        int interval = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "PlaqueAdsSpace").value1;//插屏广告间隔

        // Both checks are strict: Level must exceed openLevel, and the time since
        // ShowIntersitialTime must exceed the interval.
        if (HNSingleton<PersonalInfo>.Instance.Level > openLevel && TimeManager.GetNowTimeInt() - HNSingleton<PersonalInfo>.Instance.ShowIntersitialTime > interval)
        {
            // The int overload of Random.Range excludes its maximum, so rand is 0..100. A
            // percentage of 30 passes 30 of 101 values, and 101 or more always passes.
            int rand = UnityEngine.Random.Range(0, 101);
            if (rand < percentage)
            {
                return true;
            }
        }
        return false;
    }
    private bool IsShowNativeAD()
    {
        if (HNSingleton<PersonalInfo>.Instance == null || HNSingleton<PersonalInfo>.Instance.gameConfig == null)
        {
            return false;
        }
        int dailyCeiling = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "NativeAdCeiling").value1;//每日信息流广告上限
        int percentage = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "NativeAdPercentage").value1;//信息流广告衡量百分比
        int cooldown = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "NativeAdCD").value1;//信息流CD(s)

        // Unlike interstitials, there is no level condition, only the cooldown and the random
        // roll.
        if (TimeManager.GetNowTimeInt() - HNSingleton<PersonalInfo>.Instance.ShowNativeTime > cooldown)
        {
            int rand = UnityEngine.Random.Range(0, 101);
            if (rand < percentage)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsShowFullAD()
    {
        if (HNSingleton<PersonalInfo>.Instance == null || HNSingleton<PersonalInfo>.Instance.gameConfig == null)
        {
            return false;
        }
        int dailyCeiling = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "FullScreenADCeiling").value1;//每日全屏广告上限
        int percentage = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "FullScreenADPercentage").value1;//全屏广告衡量百分比
        int cooldown = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "FullScreenADCD").value1;//全屏广告CD(s)

        // Same rule as the native check, applied to ShowFullAdTime and the full-screen constants.
        if (TimeManager.GetNowTimeInt() - HNSingleton<PersonalInfo>.Instance.ShowFullAdTime > cooldown)
        {
            int rand = UnityEngine.Random.Range(0, 101);
            if (rand < percentage)
            {
                return true;
            }
        }
        return false;
    }

    public void ShowIntersitialAndNative(PanelType type)
    {
        // Stored first because the event names below read CurPanelType.
        HNSingleton<PersonalInfo>.Instance.CurPanelType = type;
        // Each ad is tested on its own, so one call can request both, native first.
        if (IsShowNativeAD())
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            BuriedPointCtl.SendTackEvent($"native_{HNSingleton<PersonalInfo>.Instance.CurPanelType}_R", properties);//广告请求
            Debug.Log("显示信息流");
            ADManager.Instance.ShowNative(null, null);
        }
        if (IsShowIntersitialAD())
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            BuriedPointCtl.SendTackEvent($"int_{HNSingleton<PersonalInfo>.Instance.CurPanelType}_R", properties);//广告请求
            Debug.Log("显示插屏");
            ADManager.Instance.ShowIntersitial(null, null);
        }
    }

    /// <summary>
    /// Stores the panel type first, as ShowIntersitialAndNative does, for the event names.
    /// </summary>
    public void ShowIntersitial(PanelType type)
    {
        HNSingleton<PersonalInfo>.Instance.CurPanelType = type;
        if (IsShowIntersitialAD())
        {
            Debug.Log("显示插屏");
            Dictionary<string, object> properties = new Dictionary<string, object>();
            BuriedPointCtl.SendTackEvent($"int_{HNSingleton<PersonalInfo>.Instance.CurPanelType}_R", properties);//广告请求
            ADManager.Instance.ShowIntersitial(null, null);
        }
    }

    public void ShowMaskImg(bool isShow = true)
    {
        // Does nothing when Start found no Mask child.
        if (MaskImg != null)
        {
            MaskImg.gameObject.SetActive(isShow);
        }
    }
    #endregion
    #region 微信授权 
    /// <summary>
    /// 微信授权回调
    /// </summary>
    public void WXAuthorize(DialogButton btn)
    {
        // Only the OK button starts authorization; any other button just closes without action.
        switch (btn)
        {
            case DialogButton.OK:
                LanberelPlugins.Social.Authorize(Platform.WEIXIN, WXAuthCallback);
                break;
            default:
                break;
        }
    }


    private void WXAuthCallback(string code, string appid)
    {
        Debug.Log("WXAuthCallback.");
        // The code itself is not logged, only whether it is empty.
        Debug.Log("code+" + (string.IsNullOrEmpty(code) ? "" : "***"));
        Debug.Log("appid" + appid);
        // Login is attempted only when both code and appid are non-null and non-empty; otherwise a
        // failure dialog opens.
        if (code != null && appid != null && code.Length > 0 && appid.Length > 0)
        {
            Debug.Log("11111");
            ClientNET.Instance.AnonymousLoginWXLoginRequest(code, appid, CallLoginBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "拉取微信授权失败，请稍后再试！", null);
        }
    }
    private void CallLoginBack(RequestCallBackData request)
    {
        if (request.result == true)
        {
            if (HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
            {
                BuriedPointCtl.SendTackEvent($"wechat_login_success");
            }
            // Existing users reload LoginScene, and new users get WXAuthorizeClose instead.
            if (!HNSingleton<PersonalInfo>.Instance.IsNewUser)
            {
                SceneManager.LoadScene("LoginScene");
            }
            else
            {
                WXAuthorizeClose?.Invoke();
            }
        }
        else
        {
            // On failure the server's msg is shown in an auto-closing dialog.
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, request.msg, null);
        }
    }
    #endregion
    #region base64

    /// <summary>
    /// base64字符串 转 int
    /// </summary>
    public static int GetString(ref string key)
    {
        // A null or empty key reads as 0. Text that is not valid base64 makes FromBase64String
        // throw, and decoded text that is not an integer makes int.Parse throw.
        int a = 0;
        if (string.IsNullOrEmpty(key) == false)
        {
            byte[] outputb = Convert.FromBase64String(key);
            a = int.Parse(System.Text.Encoding.Default.GetString(outputb));
        }
        return a;
    }
    /// <summary>
    /// int 转 base64
    /// </summary>
    public static void SetString(int num, out string key)
    {
        // Stores the base64 of the number's decimal text in Encoding.Default. For example,
        // SetString(10) stores the encoding of the text 10, and GetString then returns 10.
        byte[] b = System.Text.Encoding.Default.GetBytes(num.ToString());
        key = Convert.ToBase64String(b);
    }


    /// <summary>
    /// 增加 base64字符串
    /// </summary>
    public static void AddString(int num, ref string key)
    {
        // An empty key counts as 0, so AddString(5, ref empty) stores 5. The addition is unchecked
        // by default, so it wraps on overflow.
        num += GetString(ref key);
        SetString(num, out key);
    }
    /// <summary>
    /// 减少 base64字符串
    /// </summary>
    public static void LessString(int num, ref string key)
    {
        // Unlike AddString, a null or empty key is left unchanged. Results can go negative: 3 - 5
        // stores -2, which int.Parse reads back.
        if (string.IsNullOrEmpty(key) == false)
        {
            SetString(GetString(ref key) - num, out key);
        }
    }
    #endregion
}
