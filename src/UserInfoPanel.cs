/*
 * Lazily loads the player info panel prefab under the UI canvas and drives it. Open clears the
 * main-panel flag, shows ads, brings the panel to the front, binds its child widgets once and
 * refreshes the name, level, ID and red-pack texts from PersonalInfo. The music, sound and
 * vibration toggles write their state back to PersonalInfo and notify the audio or vibration code.
 * The receive button asks for a WeChat binding when no Unionid is stored. Close restores the
 * main-panel flag, clears the native ad view and only deactivates the object, so the same instance
 * is reused on the next Open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserInfoPanel : MonoBehaviour
{
    static UserInfoPanel instance;

    public static UserInfoPanel Instance
    {
        // Created on first access; zero offsets make the loaded rect match its anchors. Close only
        // deactivates the object, so later calls return the same component.
        get
        {
            if (instance == null)
            {
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/UesrInfoPanel", GameController.instance.UICanvas.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = go.AddComponent<UserInfoPanel>();
            }
            return instance;
        }
    }

    // 玩家头像
    Image UserIcon;

    // 玩家名称
    Text UserName;

    // 玩家等级
    Text UserLevel;

    // 玩家ID
    Text UserID;

    // 玩家红包个数
    Text RedPackNum;

    // 红包领取
    Button ReceiveBtn;

    Button CloseBtn;


    Toggle musicTog, soundTog, shokTog;


    bool isFind = false;
    /// <summary>
    /// Binds child widgets by path and registers their listeners. The isFind guard matters because
    /// Open calls this on every open, and without it each open would add another copy of every
    /// listener. The avatar coroutine also starts on the first open only.
    /// </summary>
    void Find()
    {
        if (isFind)
        {
            return;
        }
        isFind = true;

        UserIcon = transform.Find("Bg/Top/IconMask/UserIcon").GetComponent<Image>();

        UserName = transform.Find("Bg/Top/UserName").GetComponent<Text>();

        UserLevel = transform.Find("Bg/Top/UserLevel").GetComponent<Text>();

        UserID = transform.Find("Bg/Top/UserID").GetComponent<Text>();

        RedPackNum = transform.Find("Bg/Top/RedPackNum").GetComponent<Text>();

        ReceiveBtn = transform.Find("Bg/Top/ReceiveBtn").GetComponent<Button>();


        musicTog = transform.Find("Bg/Music/Toggle").GetComponent<Toggle>();

        soundTog = transform.Find("Bg/Sound/Toggle").GetComponent<Toggle>();

        shokTog = transform.Find("Bg/Shok/Toggle").GetComponent<Toggle>();

        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();

        ReceiveBtn.onClick.AddListener(OnClickReceiveBtn);

        StartCoroutine(UIToolsTip.Instance.GetImage(HNSingleton<PersonalInfo>.Instance.Avatar, this.UserIcon));

        musicTog.onValueChanged.AddListener(OnMusicToggle);

        soundTog.onValueChanged.AddListener(OnSoundToggle);

        shokTog.onValueChanged.AddListener(OnShokToggle);

        CloseBtn.onClick.AddListener(Close);

        #region Test

        // The listeners are already attached, so assigning isOn here invokes the handlers whenever
        // the stored value differs from the toggle's current state, which also triggers the
        // vibration call.
        musicTog.isOn = HNSingleton<PersonalInfo>.Instance.MusicIsOn;
        soundTog.isOn = HNSingleton<PersonalInfo>.Instance.SoundIsOn;
        shokTog.isOn = HNSingleton<PersonalInfo>.Instance.ShokIsOn;


        #endregion

        // The receive button is clickable only while no Unionid is stored, that is, before WeChat
        // is bound.
        if (string.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.Unionid))
        {
            ReceiveBtn.interactable = true;
            return;
        }
        ReceiveBtn.interactable = false;
    }

    int lastOnClickTime = 0;
    void OnClickReceiveBtn()
    {
        // Ignores a click that comes less than 2 units of TimeManager.GetNowTimeInt after the last
        // accepted one.
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 2)
        {
            return;
        }
        lastOnClickTime = TimeManager.GetNowTimeInt();

        if (string.IsNullOrEmpty(PersonalInfo.Instance.Unionid))
        {
            UIToolsTip.Instance.OpenDialog(DialogType.OKCancel, "玩家提现和云存档需要绑定微信，是否进行绑定", UIToolsTip.Instance.WXAuthorize, "绑定微信");
            return;
        }
    }

    void CallWithdrawalAmountList(RequestCallBackData callBackData)
    {
        if (callBackData.result)
        {
            RealizationPanel.Instance.Open();
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "获取提现数据失败！");
        }
    }

    public void Open()
    {
        PersonalInfo.Instance.IsMainPanel = false;

        UIToolsTip.Instance.ShowIntersitialAndNative(PanelType.UserInfo);

        gameObject.SetActive(true);
        // Moves the panel to the end of its parent's children so it draws above sibling UI.
        transform.SetAsLastSibling();

        Find();
        LoadUI();
    }
    void OnMusicToggle(bool isOn)
    {
        PersonalInfo.Instance.MusicIsOn = isOn;
        BackgroundMusic.Instance.AudioManager_OnMusicStatusChangedEvent(isOn);
    }
    void OnSoundToggle(bool isOn)
    {
        PersonalInfo.Instance.SoundIsOn = isOn;
        AudioManager.instance.ToggleSoundStatus(isOn);
    }
    void OnShokToggle(bool isOn)
    {
        PersonalInfo.Instance.ShokIsOn = isOn;
        Debug.Log(" userinfo PersonalInfo.Instance.ShokIsOn" + PersonalInfo.Instance.ShokIsOn);
        LanberelPlugins.Social.PlayVibration();
    }
    void LoadUI()
    {
        UserName.text = HNSingleton<PersonalInfo>.Instance.UserName;
        UserLevel.text = "等级：" + HNSingleton<PersonalInfo>.Instance.Level;
        UserID.text = "ID:" + HNSingleton<PersonalInfo>.Instance.UserID;
        RedPackNum.text = HNSingleton<PersonalInfo>.Instance.RedBagCount.ToString();
    }

    void Close()
    {
        //基础信息界面关闭的时候要打开主界面Mainpanel;
        PersonalInfo.Instance.IsMainPanel = true;

        ADManager.Instance.CleanNativeView();

        gameObject.SetActive(false);
    }
}
