/*
 * Drives a seven-slot daily sign-in panel where each slot is a day in a cycle counted from the
 * player's first login. Awake looks up the Day1 to Day7 children under Bg/Sign, then ShowSignin
 * draws amounts, check marks, masks and today's highlight from the shared PersonalInfo sign-in
 * list. Signing today goes through a chain of callbacks: a reward-ad request, the video, a
 * red-packet server update, and finally CallClickSingBtnBack, which appends the current timestamp
 * and saves. Clicking a missed day's button opens a red-packet dialog whose single-reward callback
 * adds a back-dated timestamp. Both paths re-render from the list and upload it as JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using DG.Tweening;
using LanberelPlugins;

public class SignPanel : MonoBehaviour
{
    #region 字段
    /// <summary>
    /// Per-slot widgets, indexed 0 to 6 for slots 1 to 7 and filled by Find in that order.
    /// </summary>
    private List<Text> RedTxtList;
    private List<Transform> HookTra;
    private Button SingBtn;
    private Button SingBtn1;
    /// <summary>
    /// A missed slot's mask holds its make-up sign-in button, so showing the mask is what offers
    /// the make-up.
    /// </summary>
    private List<Transform> MaskList;
    private List<Image> DayBgImg;
    private List<Button> ReissueBtnList;
    private List<Image> dayImg;
    private int lastOnClickTime = 0;    //上一次点击的时间
    /// <summary>
    /// 1-based slot chosen for a make-up sign-in, read later by StartReissue and
    /// CallRedPackOkPanelOne.
    /// </summary>
    private int ReissueIndex = 0;   //补签的时间
    #endregion
    
    #region 方法   
    public void Awake()
    {
        // Find must run before ShowSignin, which indexes the per-slot lists it builds.
        Find();
        ShowSignin();
    }
  
    /// <summary>
    /// 查找组件
    /// </summary>
    private void Find()
    {
        // Each list is built only while still null, and each gets exactly seven entries, null
        // where a child is missing, so slot positions never shift.
        if (RedTxtList == null)
        {
            RedTxtList = new List<Text>();
            for (int i = 0; i < 7; i++)
            {
                Text redTxt = transform.Find(string.Format(@"Bg/Sign/Day{0}/RedTxt", i + 1))?.
                GetComponent<Text>();
                RedTxtList.Add(redTxt);
            }
        }
        if (HookTra == null)
        {
            HookTra = new List<Transform>();
            for (int i = 0; i < 7; i++)
            {
                Transform hookImg = transform.
                    Find(string.Format(@"Bg/Sign/Day{0}/Yes", i + 1));
                HookTra.Add(hookImg);
            }
        }
        if (MaskList == null)
        {
            MaskList = new List<Transform>();
            for (int i = 0; i < 7; i++)
            {
                Transform maskTra = transform.Find(string.Format(@"Bg/Sign/Day{0}/Mask", i + 1))?.
                    GetComponent<Transform>();
                MaskList.Add(maskTra);
            }
        }
        if (DayBgImg == null)
        {
            DayBgImg = new List<Image>();
            for (int i = 0; i < 7; i++)
            {
                Image img = transform.Find(string.Format(@"Bg/Sign/Day{0}/Icon", i + 1))?.GetComponent<Image>();
                DayBgImg.Add(img);
            }
        }
        if (ReissueBtnList == null)
        {
            ReissueBtnList = new List<Button>();
            for (int i = 0; i < 7; i++)
            {
                // Captures a per-iteration 1-based copy so each button's lambda reports its own
                // slot rather than the final loop value.
                int index = i + 1;
                transform.Find(string.Format(@"Bg/Sign/Day{0}/Mask/ReissueBtn", i + 1))?.
                    GetComponent<Button>().onClick.AddListener(() => { OnClickReissueBtn(index); });
            }
        }
        if(dayImg == null)
        {
            dayImg = new List<Image>();
            for(int i = 0; i < 7; i ++)
            {
                Image img = transform.Find(string.Format(@"Bg/Sign/Day{0}", i + 1))?.GetComponent<Image>();
                // Slot 7 has its own dark background sprite; UpdateNowadays later swaps today's
                // slot to the matching lit sprite.
                if(i == 6)
                {
                    img.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/DayBg_7Dark");
                }
                else
                {
                    img.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/DayBg_Dark");
                }
                dayImg.Add(img);
            }
        }
        SingBtn = transform.Find("Bg/Sign/SingBtn")?.GetComponent<Button>();
        SingBtn.onClick.AddListener(OnClickSingBtn);
        // The second sign-in button is used only on slot 7 and stays hidden until UpdateSigninBtn
        // decides otherwise.
        SingBtn1 = transform.Find("Bg/Sign/SingBtn2").GetComponent<Button>();
        SingBtn1.onClick.AddListener(OnClickSingBtn);
        SingBtn1.gameObject.SetActive(false);
        
    }
    
    /// <summary>
    /// 点击补签
    /// </summary>
    /// <param name="index"></param>
    private void OnClickReissueBtn(int index)
    {
        //防止重复点击
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 1) { return; }
        // Clicks less than 1 GetNowTimeInt unit after the previous click on either sign-in or
        // make-up are ignored, since both share lastOnClickTime.
        lastOnClickTime = TimeManager.GetNowTimeInt();
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("sign_dailyReceive_clickType", index.ToString());
        BuriedPointCtl.SendTackEvent("sign_dailyReceive_click", dic);
        ReissueIndex = index;
        StartReissue();
       
    }

    /// <summary>
    /// 补签
    /// </summary>
    private void StartReissue()
    {
        // Tags the ad type as a make-up sign-in before the dialog opens; OnClickSingBtn later
        // passes whatever adType is current to its ad request.
        HNSingleton<PersonalInfo>.Instance.adType = AdType.SignsPatch;
        //打开红包弹框
        RedPackOkPanel.Instance.SetInfo("签到红包",
            HNSingleton<PersonalInfo>.Instance.gameConfig.DaySignList[ReissueIndex - 1].Value1,
            CallRedPackOkPanelColse,
            CallRedPackOkPanelOne);
    }
    /// <summary>
    /// 单倍
    /// </summary>
    private void CallRedPackOkPanelOne()
    {
        // Back-dates the entry by the slot difference, so with today in slot 5 and a make-up for
        // slot 3, GetNextDayTime gets -2.
        int nowadaysDay = TimestampToDay(TimeManager.GetNowTimeInt());
         if(HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList == null)
         {
            HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList = new List<int>(); 
         }
        HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Add(TimeManager.GetNextDayTime(ReissueIndex - nowadaysDay)); //补签那天的时间戳
        // Sorting keeps the list in time order after a past timestamp is inserted among later
        // ones.
        HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Sort(); //对时间排序
        ShowSignin();
        // The whole sign-in data object is uploaded after the local list and view are updated.
        ClientNET.Instance.RequestSaveGameData(GameModular.Singin.ToString(), JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.singInDatas));
    }

    /// <summary>
    /// 关闭补签
    /// </summary>
    private void CallRedPackOkPanelColse()
    {

    }

    /// <summary>
    /// 展示签到
    /// </summary>
    private void ShowSignin()
    {
        //更新每天红包的红字
        for (int i = 0; i < 7; i++)
        {
            // Each slot's red-packet amount comes from the config entry at the same index, so
            // DaySignList needs at least seven entries.
            RedTxtList[i].text = HNSingleton<PersonalInfo>.Instance.gameConfig.DaySignList[i].Value1.ToString();
        }
        //将所有钩和遮罩先全部关闭
        for (int i = 0; i < 7; i++)
        {
            // Everything is reset first so the passes below only need to switch on what applies.
            MaskList[i]?.gameObject.SetActive(false);
            HookTra[i].gameObject.SetActive(false);
            DayBgImg[i].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Red_Back");
        }
        //转换当前时间为几
        int nowadaysDay = TimestampToDay(TimeManager.GetNowTimeInt());
        if (HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList == null)
        {
            // With no sign-ins yet, every slot before today is masked as missed.
            for (int i = 0; i < nowadaysDay - 1; i++)
            {
                MaskList[i]?.gameObject.SetActive(true);
            }
        }
        else
        {
            //开启签到的钩
            for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Count; i++)
            {
                // A timestamp at or after first login maps to 1 to 7, so d - 1 is a valid index;
                // entries from earlier cycles land on the same slots.
                int d = TimestampToDay(HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList[i]);
                HookTra[d - 1].gameObject.SetActive(true);
            }
            //开启遮罩
            for (int i = 0; i < nowadaysDay - 1; i++)
            {
                // A past slot is masked only if the previous pass left its check mark off, so this
                // pass depends on the hooks being set first.
                if (HookTra[i].gameObject.activeSelf == false)
                {
                    MaskList[i]?.gameObject.SetActive(true);
                }
            }
        }
        //根据时间将当前时间框变色
        UpdateNowadays();
        // UpdateNowadays runs after the mask pass so today's slot is unmasked and lit whatever the
        // earlier passes did.
        UpdateSigninBtn();
    }

    /// <summary>
    /// 更新当前时间颜色
    /// </summary>
    /// <returns></returns>
    private bool UpdateNowadays()
    {
        // Highlights today's slot, then returns true only when some stored timestamp maps to
        // today's slot.
        int nowadaysDay = TimestampToDay(TimeManager.GetNowTimeInt());
        if(nowadaysDay == 7)
        {
            dayImg[nowadaysDay - 1].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/DayBg_7Show");
        }
        else
        {
            dayImg[nowadaysDay - 1].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/DayBg_show");
        }
        //获取签到的时间戳的日期
        if (HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList == null)
        {
            DayBgImg[nowadaysDay - 1].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Red_Light");
            MaskList[nowadaysDay - 1].gameObject.SetActive(false);
            HookTra[nowadaysDay - 1].gameObject.SetActive(false);
            return false;
        }
        for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Count; i++)
        {
            // Matching is by slot number only, so a timestamp from seven days earlier also counts
            // as today.
            if (TimestampToDay(HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList[i]) == nowadaysDay)
            {
                DayBgImg[nowadaysDay - 1].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Red_Light");
                MaskList[nowadaysDay - 1]?.gameObject.SetActive(false);
                HookTra[nowadaysDay - 1].gameObject.SetActive(true);
                return true;
            }
        }
        DayBgImg[nowadaysDay - 1].sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Sign/Red_Light");
        MaskList[nowadaysDay - 1]?.gameObject.SetActive(false);
        HookTra[nowadaysDay - 1].gameObject.SetActive(false);
        return false;
    }

    /// <summary>
    /// 刷新签到按钮
    /// </summary>
    private void UpdateSigninBtn()
    {
        // Signed today shows the main button disabled; on slot 7 the second button is enabled only
        // when the list holds exactly 6 entries; any other day enables the main button.
        if (NowadaysSignin() == true)
        {
            SingBtn.gameObject.SetActive(true);
            SingBtn1.gameObject.SetActive(false);
            SingBtn.interactable = false;
        }
        else
        {
            if (TimestampToDay(TimeManager.GetNowTimeInt()) == 7)
            {
                SingBtn.gameObject.SetActive(false);
                SingBtn1.gameObject.SetActive(true);
                // The count is the number of stored timestamps, not distinct slots, so any six
                // entries enable the slot-7 button.
                if (HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList != null && HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Count == 6)
                {
                    SingBtn1.interactable = true;
                    SingBtn1.transform.GetChild(0).GetComponent<Text>().text = "签到";
                }
                else
                {
                    SingBtn1.interactable = false;
                    SingBtn1.transform.GetChild(0).GetComponent<Text>().text = "请完成前6天签到";
                }
            }
            else
            {
                SingBtn.gameObject.SetActive(true);
                SingBtn1.gameObject.SetActive(false);
                SingBtn.interactable = true;
            }
        }
    }


    /// <summary>
    /// 今天是否已签到
    /// </summary>
    /// <returns></returns>
    private bool NowadaysSignin()
    {
        // Same slot-matching test as in UpdateNowadays, without touching the view.
        int nowadaysDay = TimestampToDay(TimeManager.GetNowTimeInt());
        //获取签到的时间戳的日期
        if (HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList == null)
        {
            return false;
        }
        for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Count; i++)
        {
            if (TimestampToDay(HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList[i]) == nowadaysDay)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 时间戳转几天
    /// </summary>
    /// <param name="time">时间戳</param>
    /// <returns></returns>
    private int TimestampToDay(int time)
    {
        // Counts the whole days elapsed from first login to the timestamp, adds 1 and wraps by 7:
        // 0 days gives slot 1, 6 days gives 7 % 7 = 0, mapped to 7, and 7 days gives slot 1 again.
        var firstLogin = TimeManager.TimestampToTime(HNSingleton<PersonalInfo>.Instance.FirstLoginTime);
        var target = TimeManager.TimestampToTime(time);
        var span = target.Subtract(firstLogin);
        var d = (span.Days + 1) % 7;
        if (d == 0)
        {
            d = 7;
        }
        return d;
    }

    private void OnClickSingBtn()
    {
        //防止重复点击
        if (TimeManager.GetNowTimeInt() - lastOnClickTime < 1) { return; }
        lastOnClickTime = TimeManager.GetNowTimeInt();
        // Only starts the ad request; the sign-in itself is recorded after the ad closes and the
        // server confirms the reward, several callbacks later.
        HNSingleton<PersonalInfo>.Instance.rewardType = RewardAdType.DailyReceive;
        ClientNET.Instance.RequestExpressRewardAd(HNSingleton<PersonalInfo>.Instance.adType, 0,
            CallExpressRewardAdBack);
        // The tracking event reports today's slot and is sent right after the ad request is
        // issued.
        int nowadaysDay = TimestampToDay(TimeManager.GetNowTimeInt());
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("sign_dailyReceive_clickType", nowadaysDay.ToString());
        BuriedPointCtl.SendTackEvent("sign_dailyReceive_click", dic);
    }

   
    /// <summary>
    /// 请求激励视频广告回调
    /// </summary>
    /// <param name="requestCallBackData"></param>
    private void CallExpressRewardAdBack(RequestCallBackData requestCallBackData)
    {
        //请求结果
        if (requestCallBackData.result == true)
        {
            // On success the video plays; closing it continues in CloseADCallBack, and a load
            // failure only shows a wait message.
            ADManager.Instance.ShowRewardVideo(CloseADCallBack, LoadEXErroCallBack);
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, requestCallBackData.msg, null, "");
        }

    }
    private void LoadEXErroCallBack()
    {
        UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "视频准备中, 请稍等片刻", null, "");
    }

  

    /// <summary>
    /// 关闭广告
    /// </summary>
    private void CloseADCallBack()
    {
        int nowadaysDay = TimestampToDay(TimeManager.GetNowTimeInt());
        // Asks the server to add the red-packet amount configured for today's slot.
        ClientNET.Instance.UpdatePlayerRedRequest(HNSingleton<PersonalInfo>.Instance.gameConfig.DaySignList[nowadaysDay - 1].Value1,
            CallUpdatePlayerRed);

    }

    /// <summary>
    /// 增加红包
    /// </summary>
    /// <param name="request"></param>
    private void CallUpdatePlayerRed(RequestCallBackData request)
    {
        if (request.result)
        {
            AudioManager.instance.PlayOneShotClip("Reward");
            // The SignExp constant is added as experience only when the config defines it; the
            // lookup runs twice, once to test and once to read.
            if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "SignExp") != null)
            {
                UIToolsTip.Instance.AddPlayerExp(HNSingleton<PersonalInfo>.Instance.gameConfig.
                SystemConstantList.Find(d => d.constant == "SignExp").
                value1);
            }
            //播放震动
            LanberelPlugins.Social.PlayVibration();

            // The reward animation starts at the main sign-in button's position even when the
            // slot-7 button was the one pressed.
            RedBagMoveAnim.Instance.OnMove(SingBtn.transform.position,UIManager.Instance.GoldImg.position, 10);
            UIManager.Instance.UpdateBagRedText();
            // Recording the sign-in happens only on this successful server response, so a failed
            // reward leaves today unsigned and the button enabled.
            CallClickSingBtnBack();
        }
        else
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, request.msg, null, "");
        }
    }
    /// <summary>
    ///观看视频签到成功
    /// </summary>
    private void CallClickSingBtnBack()
    {
        if (HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList == null)
        {
            HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList = new List<int>();
        }
        // Stores the raw current timestamp; later views map it back to a slot through
        // TimestampToDay.
        HNSingleton<PersonalInfo>.Instance.singInDatas.SignInList.Add(TimeManager.GetNowTimeInt());
        //加经验
        if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "FirstSignExp") != null)
        {
            // FirstSignExp is added on every successful daily sign-in, on top of the SignExp
            // already added in CallUpdatePlayerRed.
            UIToolsTip.Instance.AddPlayerExp(HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "FirstSignExp").value1);
        }
        //关闭红点
        UIManager.Instance.SigninReddot.gameObject.SetActive(false);

        // Only today's slot and the buttons are refreshed here, not the full ShowSignin pass.
        UpdateNowadays();
        UpdateSigninBtn();
        var data = JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.singInDatas);
        Debug.Log("签到上传数据：" + data);
        ClientNET.Instance.RequestSaveGameData(GameModular.Singin.ToString(), data);
    }
    #endregion
}
