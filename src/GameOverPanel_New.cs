/*
 * Shows the end-of-game settlement panel and routes the player back to the main UI once the reward
 * step is finished. Open reports the score, the play record and the red-packet amount to the
 * server, then fills the labels when the score request answers. Both buttons lead to the reward
 * panel and then to ReceiveRewardOver, unless IsExamine skips it. On first login that path can
 * also ask for WeChat binding, and the guide ends through GuideOver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using LanberelPlugins;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverPanel_New : MonoBehaviour
{
    private static GameOverPanel_New instance;
    private Button DoubleClaim;
    private Button CloseBtn;
    private Text PlayerText;
    private Text PromptText;
    private Text PointText;
    private Text BestText;
    private bool isFind;


    /// <summary>
    /// Loaded on first use from the "UI/GameOver_New" prefab under the UI canvas; the zero offsets
    /// stretch it to fill the canvas.
    /// </summary>
    public static GameOverPanel_New Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("UI/GameOver_New", GameController.instance.UICanvas.transform);
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = obj.AddComponent<GameOverPanel_New>();
            }

            return instance;
        }
    }

    private void Find()
    {
        // The flag keeps the listeners from being added again on every Open, which would make one
        // click fire a handler several times.
        if (isFind == true)
        {
            return;
        }

        isFind = true;
        DoubleClaim = transform.Find("Bg/DoubleClaim").GetComponent<Button>();
        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        PlayerText = transform.Find("Bg/PlayerText").GetComponent<Text>();
        PromptText = transform.Find("Bg/text").GetComponent<Text>();
        PointText = transform.Find("Bg/Point/PointText").GetComponent<Text>();
        BestText = transform.Find("Bg/Best/BestText").GetComponent<Text>();
        DoubleClaim.onClick.AddListener(OnClickDoubleClaim);
        CloseBtn.onClick.AddListener(OnClickCloseBtn);
    }


    private void OnClickDoubleClaim()
    {
        // With IsExamine set, the reward panel is skipped and the panel closes straight away.
        if (HNSingleton<PersonalInfo>.Instance.IsExamine)
        {
            ReceiveRewardOver();
            return;
        }

        // On first login the second amount is a fixed 100. Otherwise it is twice the value that
        // GetString returns for RedPerGame, so a value of 30 gives 60.
        if (HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
        {
            HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.Game_Settlement;
            ReceiveRedEnvelopePanel.Instance.SetInfo("结算奖励", UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.RedPerGame),
                100,
                ReceiveRewardOver);
        }
        else
        {
            HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.Game_Settlement;
            ReceiveRedEnvelopePanel.Instance.SetInfo("结算奖励", UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.RedPerGame),
                UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.RedPerGame) * 2,
                ReceiveRewardOver);
        }
    }

    /// <summary>
    /// Leads to the same reward panel as the double-claim button, but does not set rewardType here.
    /// </summary>
    private void OnClickCloseBtn()
    {
        if (HNSingleton<PersonalInfo>.Instance.IsExamine)
        {
            ReceiveRewardOver();
            return;
        }

        if (HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
        {
            ReceiveRedEnvelopePanel.Instance.SetInfo("结算奖励", UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.RedPerGame),
                100,
                ReceiveRewardOver);
        }
        else
        {
            ReceiveRedEnvelopePanel.Instance.SetInfo("结算奖励", UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.RedPerGame), 
                UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.RedPerGame) *2,
                ReceiveRewardOver);
        }
        
    }


    private void ReceiveRewardOver()
    {

        // A first-login player with no Unionid gets the binding dialog and returns early, so the
        // panel stays open until WXAuthorize finishes the flow.
        if (HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
        {
            if (String.IsNullOrEmpty(HNSingleton<PersonalInfo>.Instance.Unionid))
            {
                UIToolsTip.Instance.OpenDialog(DialogType.OKCancel, "玩家提现和云存档需要绑定微信，是否进行绑定", WXAuthorize, "绑定微信");
                return;
            }
            else
            {
                GuideOver();
            }
        }
        else
        {

            // After the first session, the main UI opens and the game object is destroyed here;
            // the shared clean-up below runs for both branches.
            UIManager.Instance.Open();
            Destroy(GamePlay.Instance.gameObject);
        }

        

        UIToolsTip.Instance.UpdateGameData();
        ADManager.Instance.CleanNativeView();
        gameObject.SetActive(false);
        // The full-screen ad is shown only when IsShowFullAD allows it.
        if (UIToolsTip.Instance.IsShowFullAD())
        {
            Debug.Log("start to show fullscreen ad");
            ADManager.Instance.ShowFeelAd(null, null);
        }
        else
        {
            Debug.Log("not show fullscreen ad");
        }
    }

    /// <summary>
    /// OK starts WeChat authorization and Cancel finishes the guide without binding. Any other
    /// button does nothing.
    /// </summary>
    public void WXAuthorize(DialogButton btn)
    {
        switch (btn)
        {
            case DialogButton.OK:
                Social.Authorize(Platform.WEIXIN, WXAuthCallback);
                break;
            case DialogButton.Cancel:
                GuideOver();
                break;
        }
    }

    private void WXAuthCallback(string code, string appid)
    {
        Debug.Log("WXAuthCallback." + code);
        Debug.Log("code+" + code);
        Debug.Log("appid" + appid);
        // Both the code and the appid must be non-empty before the login request is sent;
        // otherwise an auto-closing failure dialog is shown.
        if (code != null && appid != null && code.Length > 0 && appid.Length > 0)
        {
            Debug.Log("11111");
            ClientNET.Instance.AnonymousLoginWXLoginRequest(code, appid, CallLoginBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "拉取微信授权失败，请稍后再试！");

        }
    }

    private void CallLoginBack(RequestCallBackData request)
    {
        if (request.result)
        {
            // The tracking event is sent only while still in the first-login flow.
            if (HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
            {
                BuriedPointCtl.SendTackEvent("wechat_login_success");
            }
            // A new user stays in this scene and finishes the guide, while an existing account
            // reloads LoginScene.
            if (HNSingleton<PersonalInfo>.Instance.IsNewUser)
            {
                GuideOver();
            }
            else
            {
                SceneManager.LoadScene("LoginScene");
            }
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, request.msg);
        }
    }


    private void GuideOver()
    {
        // Clearing IsFirstLogin moves later settlements onto the normal path, with the doubled
        // amount and no binding prompt.
        HNSingleton<PersonalInfo>.Instance.IsFirstLogin = false;
        Tracking.Instance.setEvent("event_2");
  
        UIToolsTip.Instance.UpdateGameData();
        ADManager.Instance.CleanNativeView();
        UIManager.Instance.Open();
        Destroy(GamePlay.Instance.gameObject);
        gameObject.SetActive(false);
    }


    public void Open()
    {
        UIToolsTip.Instance.ShowIntersitial(PanelType.Game_Settlement);
        // The multiplier comes from the "Squareelimination" system constant. Its value1 times
        // curRomeBlockCount gives the red-packet amount reported below, so 12 blocks with value1
        // of 5 report 60.
        int value = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(g => g.constant == "Squareelimination").value1;
        ClientNET.Instance.UpdateUserScorc(GamePlay.Instance.GetScore(), CallUpdateUserScorcBack);
        // The duration is the whole seconds since GamePlay.startTime, truncated by the int cast.
        int gameLength = (int)(Time.time - GamePlay.Instance.startTime);
        Debug.Log("游戏时长为：" + gameLength);
        ClientNET.Instance.UpdateGameRecording(GamePlay.Instance.curRomeBlockCount,
            gameLength,
            GamePlay.Instance.UseRotateCount,
            GamePlay.Instance.UseRefreshCount,
            GamePlay.Instance.UseReviveCount,
            GamePlay.Instance.PlaceCount,
            GamePlay.Instance.GetScore(), GamePlay.Instance.curRomeBlockCount * value, null);
        // The panel is activated and moved to the last sibling so it draws above the other canvas
        // children. Find then binds the labels and buttons.
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        Find();
        ClientNET.Instance.UpdatePlayerRedRequest(GamePlay.Instance.curRomeBlockCount * value, null);
        if (!HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
        {
            Dictionary<string, object> nameObject = new Dictionary<string, object>();
            nameObject.Add("Game_point", GamePlay.Instance.GetScore().ToString());
            nameObject.Add("Game_Bestpoint", GamePlay.Instance.BestScore.ToString());
            nameObject.Add("Game_Pack", UIToolsTip.GetString(ref HNSingleton<PersonalInfo>.Instance.RedPerGame).ToString());
            BuriedPointCtl.SendTackEvent("Game_In", nameObject);
        }
        // First-login players see guide step 7 on this panel instead of sending the Game_In event.
        if (HNSingleton<PersonalInfo>.Instance.IsFirstLogin)
        {
            BeginnersGuideCtl.Instance.ShowGuide(7);
        }
    }


    private void CallUpdateUserScorcBack(RequestCallBackData data)
    {
        if (data.result)
        {
            // The server's total best score replaces the local one and is saved under "BestScore".
            // Only then does the label animation start; on failure the labels are left unchanged.
            GamePlay.Instance.BestScore = HNSingleton<PersonalInfo>.Instance.updateUserDatas.TotalUserBestScore;
            PlayerPrefs.SetInt("BestScore", HNSingleton<PersonalInfo>.Instance.updateUserDatas.TotalUserBestScore);
            StartCoroutine(UpdateUI());
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, data.msg);
        }
    }

    private IEnumerator UpdateUI()
    {
        // The share of players beaten is one minus (rank + 1) over the total, and negative results
        // are clamped to 0. A rank of 9 among 100 gives 1 - 10/100 = 0.9.
        float popularity = 1 - (float)(HNSingleton<PersonalInfo>.Instance.updateUserDatas.TotalUserRank + 1) / HNSingleton<PersonalInfo>.Instance.updateUserDatas.TotalNumber;
        if (popularity < 0)
        {
            popularity = 0;
        }

        PromptText.text = (HNSingleton<PersonalInfo>.Instance.updateUserDatas.DayUserRank + 1).ToString();
        PointText.text = GamePlay.Instance.GetScore().ToString();
        BestText.text = GamePlay.Instance.BestScore.ToString();

        float count = 0;
        // The percentage counts up in steps of one fifteenth of the target every 0.02 s. For 90%
        // it shows 0, 6, … 84 over about 0.3 s, and the final line sets the exact 90.00. A zero
        // target skips the loop.
        while (count < popularity * 100)
        {
            PlayerText.text = "您超越了<color=#FF2AFF><size=65>" + count.ToString("0.00") + "%</size></color>的玩家";
            yield return new WaitForSeconds(0.02f);

            count += (popularity * 100) / 15f;
        }
        PlayerText.text = "您超越了<color=#FF2AFF><size=65>" + (popularity * 100).ToString("0.00") + "%</size></color>的玩家";
    }
}
