/*
 * Wraps the game's HTTP calls in one scene-persistent MonoBehaviour. Each public method starts a
 * coroutine that builds a WWWForm, sends it with UnityWebRequest, and parses the JSON reply into
 * nested dictionaries with deserializeToDictionary. The parsed results are written into
 * HNSingleton<PersonalInfo>.Instance, and the caller hears back through a RequestDataCallback
 * carrying a RequestCallBackData. The bearer token is the shared state: the login coroutines set
 * it, and most data requests stop while it is empty and otherwise send it in an Authorization
 * header. A login must therefore finish before the data calls, and a 401 from most data calls
 * loads LoginScene instead of reporting back. Two GET coroutines load static config files, and
 * Update times how long each one runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;
using Debug = UnityEngine.Debug;


public class ClientNET : MonoBehaviour
{

    /// <summary>
    /// Base address concatenated into several endpoint fields below. PostLoginWXListLogin also
    /// sends it unchanged as the "domain" form field, so changing it changes what that request
    /// carries.
    /// </summary>
    private const string DoMainName = "https://api.game.example";//域名地址
    /// <summary>
    /// Base address for the two ClientID-switched calls, PostLoginWXListLogin and PostWXLoginState.
    /// Each appends a path chosen per call rather than using a stored field.
    /// </summary>
    private const string DoClientName = "https://auth.game.example";//域名地址


    /// <summary>
    /// Bearer token shared by all coroutines. It starts empty and is replaced by the login
    /// coroutines. Most data requests check string.IsNullOrEmpty on it before sending anything,
    /// then put it in the Authorization header as "Bearer " + token. PostWXLoginState and
    /// PostWXListPlayerData send it as a form field instead.
    /// </summary>
    string token = "";

    /// <summary>
    /// Static handle assigned in Awake; callers reach the request methods through it, and a
    /// later-awakened ClientNET replaces the reference.
    /// </summary>
    public static ClientNET Instance;

    /// <summary>
    /// Posted without an Authorization header, so CheckVersion can run before any login has
    /// produced a token.
    /// </summary>
    string CheckVersionUrl = "https://api.game.example/api/games_version";//检测版本

    /// <summary>
    /// The login endpoints in this group are posted without an Authorization header, since their
    /// replies are what supply the token. WXBindURL is the exception: PostAnonymousLoginWXLogin
    /// sends it with the current bearer token.
    /// </summary>
    string WXLoginURL = DoMainName + "/api/wxApp/wxRegisterS";//微信登录
    /// <summary>
    /// Used by PostWXListPlayerData, which passes the token in the form body rather than in a
    /// header.
    /// </summary>
    string WXRegisterUrL = DoMainName + "/api/wxApp/wxRegisterQ";//服务器获取玩家数据
    string AnonymousLoginURL = DoMainName + "/api/wxApp/AnonymousRegister";//匿名登入
    string WXBindURL = DoMainName + "/api/wxApp/bind";//绑定
    string AppleLoginURL = DoMainName + "/api/Apple/login";//苹果登录
    string LoginURL = "https://api.game.example/api/login";//登录
    /// <summary>
    /// Needs a token: CallPostChannelAdvert refuses to send without one and shows a dialog instead.
    /// </summary>
    string GetChannelAdvertUrl = "https://api.game.example/api/user/channel_advert";//获取媒体配置


    string UserDataURL = "https://api.game.example/api/user";//获取玩家信息
    /// <summary>
    /// Both config files are fetched with GET and a "?t=" suffix built from
    /// TimeManager.GetNowTimeInt. The requested URL therefore changes whenever that value changes,
    /// and a cache keyed on the full URL cannot answer with an older copy.
    /// </summary>
    string CloudConfigURL = "https://res.game.example/bp/CloudConfig.json";//获取游戏配置信息
    string GamesModuleInitURL = "https://res.game.example/bp/GamesModuleInit.json";//桌面服务器配置
    /// <summary>
    /// Pair of endpoints: CallSaveGameDataBack writes one key per request here, and
    /// CallGetPlayerSaveGameDatasBack reads the stored set back from GetPlayerGameDataURL.
    /// </summary>
    string PlayerGameDataURL = DoMainName + "/api/compass/sethotmap";//存储玩家游戏数据
    string GetPlayerGameDataURL = DoMainName + "/api/compass/gethotmap";//获取玩家游戏数据

    /// <summary>
    /// Requests to this endpoint carry an MD5 key over UserID, level, token and time, built in
    /// CallPlayerLevelUpBack.
    /// </summary>
    string UpdateLevelUrl = DoMainName + "/api/user/update";//更新玩家等级
    string WithdrawalAmountListURL = "https://api.game.example/api/Pay/wxVideoCoinPaymentStatus";//提现金额列表
    string WithDrawRecordUrl = "https://api.game.example/api/Pay/wxVideoCoinPaymentRecords";//提现记录
    /// <summary>
    /// Posted by CallPostWithdraw with cash_id and amount; a successful reply replaces
    /// PersonCenterUserInfos and RedBagCount.
    /// </summary>
    string WithDrawUrl = "https://api.game.example/api/Pay/wxVideoCoinPayment";//请求提现
    string RequestSignInUrl = DoMainName + "/api/Sign/signIn";//看广告签到
    /// <summary>
    /// These three advert endpoints are posted by CallPostExpressRewardAd, CallPostCheckAD and
    /// CallPostRewardVideoPlayEnd respectively; each needs a token.
    /// </summary>
    string ExpressRewardAdUrl = "https://api.game.example/api/advert/create";//初始化激励视频广告
    string CheckADUrl = "https://api.game.example/api/advert/check_v2";//激励视屏发放数据验证
    string RewardVideoPlayEndsUrl = "https://api.game.example/api/advert/top_on";//激励视频播放完毕
    string GetClientGameDataUrl = "https://api.game.example/api/compass/show";//获取客户端测试数据
    string UpdateClientGameDataUrl = "https://api.game.example/api/compass/update";//保存客户端测试数据
    string EnergyTaskListUrl = "https://api.game.example/api/family/energy_task";//请求家族伙伴列表
    string ChargeInviteUrl = "https://api.game.example/api/family/charge";//邀请充值成功
    /// <summary>
    /// Posted by CallUpdatePlayerRedBack with a unique_id and a double-hashed key; the reply's Red
    /// value overwrites RedBagCount.
    /// </summary>
    string UpdateGoldUrl = "https://api.game.example/api/user/red";//更新红包次数
    string WXOrderInquiryUrl = "https://api.game.example/api/Pay/wxOrdinaryPaymentOrderStatus";//微信订单查询
    /// <summary>
    /// The three rank endpoints return different shapes. UserRankingUrl returns one RankingData;
    /// UserRankingListUrl returns total, week and day lists that get sorted by Index; UserScorcUrl
    /// returns an UpdateUserScoreData. An empty-array reply from the first or third is treated as
    /// no data.
    /// </summary>
    string UserRankingUrl = "https://api.game.example/api/user/rank/v1";//上传总排行
    string UserRankingListUrl = "https://api.game.example/api/user/rank/show";//全排行榜
    string UserScorcUrl = "https://api.game.example/api/user/rank";//更新个人最高分
    string UpdateGameRecordingURL = "https://api.game.example/api/user/user_games_over_log";//游戏数据记录
    string WXQRCodeUrl = "https://api.game.example/api/qrcode";//微信二维码链接
    string GameBroadcastUrl = "https://api.game.example/api/lamp";//游戏通知

    /// <summary>
    /// History endpoint whose RankWeek and RankDay are lists of periods, unlike UserRankingListUrl
    /// where each is a single period.
    /// </summary>
    string LastRankListUrl = "https://api.game.example/api/user/rank/last_show";//历史排行榜数据
    string RankPoolUrl = "https://api.game.example/api/Pay/RankPaymentConfig";//排行奖池
    /// <summary>
    /// Posted by CallReportADData; the callback is optional there because ReportADData defaults it
    /// to null.
    /// </summary>
    string ADReportUrl = "https://api.game.example/api/advert_income_flow";//广告数据上报
    string RankPaymentUrl = "https://api.game.example/api/Pay/RankPayment";//参加排行赛

    /// <summary>
    /// Plain pass-through to token with no validation; assigning Token or token has the same
    /// effect, and the login coroutines use both forms.
    /// </summary>
    public string Token
    {
        get
        {
            return token;
        }
        set
        {
            token = value;
        }
    }

    public delegate void LoginCallBack(bool loginSucess);

    /// <summary>
    /// Result channel for most request methods. Each coroutine invokes it at most once per run.
    /// Some paths end without invoking it at all: an empty token, most 401 replies, or a status
    /// that is neither true nor false. A caller therefore must not rely on it to clear a waiting
    /// state.
    /// </summary>
    public delegate void RequestDataCallback(RequestCallBackData callBackData);

    /// <summary>
    /// Publishes this component as Instance and keeps it alive across scene loads. The coroutines
    /// run on this MonoBehaviour, so a request started before one of the LoadScene("LoginScene")
    /// calls keeps running after the scene changes.
    /// </summary>
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// 检测版本
    /// </summary>
    public void CheckVersion(RequestDataCallback requestDataCallback)
    {
        // The channel name is lowercased before being sent as "platform"; for example, a
        // CurChannel of "ChannelA" is sent as "channela".
        string channel = ConfigParameters.instance.CurChannel;
        StartCoroutine(CallPostCheckVersion(channel.ToLower(), requestDataCallback));
    }
    /// <summary>
    /// No token check here: the version request is sent without authorization, and the error and
    /// status paths each end with at most one callback.
    /// </summary>
    IEnumerator CallPostCheckVersion(string platform, RequestDataCallback requestDataCallback)
    {
        WWWForm form = new WWWForm();
        form.AddField("platform", platform);
        UnityWebRequest www = UnityWebRequest.Post(CheckVersionUrl, form);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        // responseCode is 0 when no HTTP reply arrived, such as on a connection failure, so code
        // is "0" in that case and the HTTP status otherwise.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Error:" + www.error);
            backData.result = false;
            backData.msg = www.error;
            backData.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }
        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("checkversion:" + retString);
            Dictionary<string, object> data = deserializeToDictionary(retString);
            // Newtonsoft turns a JSON boolean into System.Boolean, whose ToString gives "True" or
            // "False". Lowering the text makes a boolean false and a string "false" compare the
            // same. Most reply handlers below use this same status test.
            if (data["status"].ToString().ToLower() == "false")
            {
                backData.result = false;
                backData.msg = "检测版本号请求失败！status=false!";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }
                // Ends here so the shared callback at the bottom is not called a second time.
                yield break;
            }
            // deserializeToDictionary converts nested JSON objects into Dictionary<string,
            // object>, so this type test is true only when data is an object. An array or a scalar
            // there gives result false.
            if (data["data"] is Dictionary<string, object>)
            {
                backData.result = true;
                // The dictionary is serialised back to JSON text because GetGameVersion takes a
                // string.
                HNSingleton<PersonalInfo>.Instance.GetGameVersion(JsonConvert.SerializeObject(data["data"]));
            }
            else
            {
                backData.result = false;
            }
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }
        }
    }

    /// <summary>
    /// 看广告签到请求
    /// </summary>
    public void RequestVedioSignin(string videoCode, string cash_id, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallVedioSignin(videoCode, cash_id, requestConfigCallBack));
    }
    /// <summary>
    /// Sends videoCode and cash_id as form fields; the reply decides only result and, on failure,
    /// msg.
    /// </summary>
    IEnumerator CallVedioSignin(string videoCode, string cash_id, RequestDataCallback requestConfigCallBack)
    {
        // Guard shared by most authenticated coroutines: with no token nothing is sent and no
        // callback runs, so the caller hears nothing back.
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        form.AddField("videoCode", videoCode);
        form.AddField("cash_id", cash_id);

        UnityWebRequest www = UnityWebRequest.Post(RequestSignInUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            // Here the caller is told of the failure before the 401 test. On Unauthorized it
            // receives result false with code "401", and then LoginScene loads.
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
        }
        else
        {
            Dictionary<string, object> data = deserializeToDictionary(www.downloadHandler.text);
            string status = data["status"].ToString();
            // The false and true branches are separate tests on the same lowered text, so a status
            // of any other value produces no callback.
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            if (status.ToLower() == "true")
            {
                backData.result = true;
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }

            }
        }
    }
    /// <summary>
    /// 获取客户端游戏测试数据
    /// </summary>
    public void RequestGetClientGameData(RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallGetClientGameData(requestConfigCallBack));
    }
    IEnumerator CallGetClientGameData(RequestDataCallback requestConfigCallBack)
    {
        // The log line includes the token text, which is empty or null whenever this branch runs.
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallGetClientGameData token is null " + token);
            yield break;
        }
        WWWForm form = new WWWForm();
        UnityWebRequest web = UnityWebRequest.Post(GetClientGameDataUrl, form);
        web.SetRequestHeader("Authorization", "Bearer " + token);
        yield return web.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (web.error != null)
        {
            UnityEngine.Debug.Log("error:" + web.error);
            // Unlike most handlers here, a 401 does not load LoginScene; it is handed to the
            // caller as result false with code "401".
            if (web.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                backData.result = false;
                backData.code = web.responseCode.ToString();
                requestConfigCallBack(backData);
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = web.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            Dictionary<string, object> data = deserializeToDictionary(web.downloadHandler.text);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            if (status.ToLower() == "true")
            {
                backData.result = true;
                // The JSON round trip runs deserializeToDictionary over the data object again
                // before Content is read. A JSON null Content reaches the caller as an empty
                // string, and an object Content as a Dictionary.
                Dictionary<string, object> userdata = deserializeToDictionary(JsonConvert.SerializeObject(data["data"]));
                backData.param = userdata["Content"];
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }

            }
        }
    }
    /// <summary>
    /// 保存客户端游戏测试数据
    /// </summary>
    public void RequestUpdateClientGameData(string content, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallUpdateClientGameData(content, requestConfigCallBack));
    }
    IEnumerator CallUpdateClientGameData(string content, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        // content is sent as-is in one form field; no key or timestamp accompanies it.
        form.AddField("content", content);
        UnityWebRequest www = UnityWebRequest.Post(UpdateClientGameDataUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            Dictionary<string, object> data = deserializeToDictionary(www.downloadHandler.text);
            // Result is the status test itself, so any status other than true counts as failure.
            // msg is copied from the reply in both cases, and the callback runs once the reply is
            // parsed.
            backData.result = data["status"].ToString().ToLower() == "true";
            backData.msg = data["msg"].ToString();
            if (requestConfigCallBack != null)
            {
                requestConfigCallBack(backData);
            }
        }
    }
    /// <summary>
    /// 请求家族伙伴列表
    /// </summary>
    public void RequestEnergyTaskList(RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallEnergyTaskListBack(requestConfigCallBack));
    }
    IEnumerator CallEnergyTaskListBack(RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        // An empty form is posted; the user is identified only by the bearer token.
        UnityWebRequest www = UnityWebRequest.Post(EnergyTaskListUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            Dictionary<string, object> data = deserializeToDictionary(www.downloadHandler.text);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            if (status.ToLower() == "true")
            {
                backData.result = true;
                // Lists are not converted by deserializeToDictionary, so data["data"] here is
                // still a Newtonsoft array. Serialising it and deserialising into
                // List<RecruitData> replaces RecruitDatas wholesale on every true reply.
                HNSingleton<PersonalInfo>.Instance.RecruitDatas = JsonConvert.DeserializeObject<List<RecruitData>>(JsonConvert.SerializeObject(data["data"]));
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }

            }
        }
    }

    /// <summary>
    /// 邀请充值成功
    /// </summary>
    public void RequestChargeInvite(int task_id, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallChargeInviteBack(task_id, requestConfigCallBack));
    }
    IEnumerator CallChargeInviteBack(int task_id, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        // task_id goes through the int overload of AddField, which writes its decimal text.
        form.AddField("task_id", task_id);
        UnityWebRequest www = UnityWebRequest.Post(ChargeInviteUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            Dictionary<string, object> data = deserializeToDictionary(www.downloadHandler.text);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            if (status.ToLower() == "true")
            {
                backData.result = true;
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }

            }
        }
    }
    /// <summary>
    /// 查询微信订单
    /// </summary>
    public void RequestWXOrderInquiry(string order_id, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallWXOrderInquiryBack(order_id, requestConfigCallBack));
    }
    IEnumerator CallWXOrderInquiryBack(string order_id, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        form.AddField("order_id", order_id);
        UnityWebRequest www = UnityWebRequest.Post(WXOrderInquiryUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            Dictionary<string, object> data = deserializeToDictionary(www.downloadHandler.text);
            string status = data["status"].ToString();
            if (status.ToLower() == "true")
            {
                backData.result = true;
                // The order status object replaces WXOrdinaryPaymentDatas, and its message field
                // becomes the text the caller sees.
                HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas = JsonConvert.DeserializeObject<WXOrdinaryPaymentData>(JsonConvert.SerializeObject(data["data"]));
                backData.msg = HNSingleton<PersonalInfo>.Instance.WXOrdinaryPaymentDatas.message;
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }

            }
        }
    }
    /// <summary>
    /// 玩家等级提升
    /// </summary>
    public void PlayerLevelUpRequest(int level, RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallPlayerLevelUpBack(level, requestDataCallback));
    }
    /// <summary>
    /// Reports a new level with a signed key, then adopts the Level the reply returns.
    /// </summary>
    IEnumerator CallPlayerLevelUpBack(int level, RequestDataCallback requestDataCallback)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallPlayerLevelUpBack token is null");
            // Unlike the silent token guards, this one also shows an OK dialog through UIToolsTip
            // before giving up.
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }
        // Local clock time in a fixed 24-hour format. The same string is both hashed into key and
        // sent as the time field, so the two must stay one variable.
        string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        Debug.Log(time);
        // key is the MD5 of UserID, level, the text "Bearer ", token and time, joined with no
        // separators. For UserID 12, level 3, token abc and time string T, the hashed text is
        // 123Bearer abcT.
        string key = CreateMD5.GetMD5(string.Format("{0}{1}Bearer {2}{3}", HNSingleton<PersonalInfo>.Instance.UserID, level, token, time));
        WWWForm form = new WWWForm();
        form.AddField("time", time);
        form.AddField("level", level);
        form.AddField("key", key);
        UnityWebRequest www = UnityWebRequest.Post(UpdateLevelUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData callBack = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.LogError("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            callBack.result = false;
            // A transport failure other than 401 reaches the caller with a fixed network-error
            // message and the HTTP code.
            callBack.msg = "网络连接错误";
            callBack.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }


        }
        else
        {
            string resStr = www.downloadHandler.text;
            UnityEngine.Debug.Log(resStr);
            Dictionary<string, object> resData = deserializeToDictionary(resStr);
            string status = resData["status"].ToString();
            // On status false only result is set; msg stays unset, and the shared callback below
            // still runs.
            if (status.ToLower() == "false")
            {
                callBack.result = false;
               
            }
            if (status.ToLower() == "true")
            {
                callBack.result = true;
                string resdata = JsonConvert.SerializeObject(resData["data"]);
                if (string.IsNullOrEmpty(resdata))
                {
                    callBack.result = false;
                    callBack.msg = "服务器DATA数据格式错误！";
                }
                else
                {
                    Dictionary<string, object> data = deserializeToDictionary(resdata);
                    // The server's Level replaces the local Level, so the player's level follows
                    // the reply rather than the requested value. int.Parse throws on a non-integer
                    // Level, which stops the coroutine before the callback.
                    HNSingleton<PersonalInfo>.Instance.Level = int.Parse(data["Level"].ToString());
                }
            }
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }
        }


    }
    /// <summary>
    /// 获取提现金额列表
    /// </summary>
    public void GetWithdrawalAmountList(RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallGetWithdrawAmountListBack(requestDataCallback));
    }
    IEnumerator CallGetWithdrawAmountListBack(RequestDataCallback requestDataCallback)
    {
        // Logs only whether a token exists, not its value.
        UnityEngine.Debug.Log("token present:" + !string.IsNullOrEmpty(token));
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallGetWithdrawAmountListBack token is null");
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }

        WWWForm form = new WWWForm();
        // No parameters: the amount list depends only on the account behind the bearer token.
        UnityWebRequest www = UnityWebRequest.Post(WithdrawalAmountListURL, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData callBack = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.LogError("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            callBack.result = false;
            callBack.msg = "网络连接错误";
            callBack.code = www.responseCode.ToString();

            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }
        }
        else
        {
            string resStr = www.downloadHandler.text;
            UnityEngine.Debug.Log(resStr);
            Dictionary<string, object> resData = deserializeToDictionary(resStr);
            string status = resData["status"].ToString();
            if (status.ToLower() == "false")
            {
                callBack.result = false;

            }
            if (status.ToLower() == "true")
            {
                callBack.result = true;
                string resdata = JsonConvert.SerializeObject(resData["data"]);
                if (string.IsNullOrEmpty(resdata))
                {
                    callBack.result = false;
                    callBack.msg = "服务器DATA数据格式错误！";
                }
                else
                {
                    // The whole withdrawal list replaces WithdrawRedDatas, and AdNum is copied
                    // from its video_coin count so the two agree after every successful fetch.
                    HNSingleton<PersonalInfo>.Instance.WithdrawRedDatas = JsonConvert.DeserializeObject<WithdrawRedListData>(resdata);
                    HNSingleton<PersonalInfo>.Instance.AdNum = HNSingleton<PersonalInfo>.Instance.WithdrawRedDatas.video_coin;
                }

            }
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }
        }


    }
    /// <summary>
    /// 更新玩家红包接口
    /// </summary>
    public void UpdatePlayerRedRequest(int red, RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallUpdatePlayerRedBack(red, requestDataCallback));
    }
    /// <summary>
    /// Sends a red count with a time-and-random unique_id and a SHA-256-over-MD5 key, then stores
    /// the Red count from the reply.
    /// </summary>
    IEnumerator CallUpdatePlayerRedBack(int red, RequestDataCallback requestDataCallback)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallUpdatePlayerRedBack token is null");
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }
        // unique_id is the TimeManager time integer followed directly by a random integer from 0
        // to 100; Random.Range with int arguments excludes the maximum of 101. For time 1000 and a
        // roll of 7, it is "10007".
        string unique_id = string.Format("{0}{1}", TimeManager.GetNowTimeInt(), UnityEngine.Random.Range(0, 101));
        // The key is SHA-256 of the MD5 of UserID, red, unique_id, "Bearer ", token and a fixed
        // literal suffix, in that order with no separators. unique_id is hashed and sent from the
        // same variable, so the sent field matches the hashed one.
        string key = CreateMD5.Sha256(CreateMD5.GetMD5(string.Format("{0}{1}{2}Bearer {3}SIGN_SALT_PLACEHOLDER", HNSingleton<PersonalInfo>.Instance.UserID, red, unique_id, token)));
        WWWForm form = new WWWForm();
        form.AddField("red", red);
        form.AddField("unique_id", unique_id);
        form.AddField("key", key);
        UnityWebRequest www = UnityWebRequest.Post(UpdateGoldUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData callBack = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.LogError("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            callBack.result = false;
            callBack.msg = "网络连接错误";
            callBack.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }
        }
        else
        {
            string resStr = www.downloadHandler.text;
            UnityEngine.Debug.Log("CallUpdatePlayerRedBack:" + resStr);
            Dictionary<string, object> resData = deserializeToDictionary(resStr);
            string status = resData["status"].ToString();
            if (status.ToLower() == "false")
            {
                callBack.result = false;
                // msg comes from the reply only on status false; a true reply passes no message to
                // the caller.
                callBack.msg = resData["msg"].ToString();
            }
            if (status.ToLower() == "true")
            {
                callBack.result = true;
                string resdata = JsonConvert.SerializeObject(resData["data"]);
                UnityEngine.Debug.Log(resdata);
                // TryParse writes straight into the RedBagCount field through out. A Red value
                // that is not an integer leaves RedBagCount at 0, since TryParse sets its out
                // argument to 0 on failure.
                int.TryParse(deserializeToDictionary(resdata)["Red"].ToString(), out HNSingleton<PersonalInfo>
                    .Instance.RedBagCount);
            }
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }
        }
    }
    /// <summary>
    /// 微信红包次随机兑换
    /// </summary>
    public void RequestWXOrdinaryPayment(int cash_id, int amount, RequestDataCallback requestDataCallback)
    {


        // cash_id and amount are passed straight to the coroutine; nothing here checks their
        // range.
        StartCoroutine(CallPostWithdraw(cash_id, amount, requestDataCallback));
    }
    IEnumerator CallPostWithdraw(int cash_id, int amount, RequestDataCallback requestDataCallback)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallPostWithdraw token is null");
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }
        WWWForm form = new WWWForm();
        form.AddField("cash_id", cash_id);
        form.AddField("amount", amount);
        UnityWebRequest www = UnityWebRequest.Post(WithDrawUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData callBack = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.LogError("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            callBack.result = false;
            callBack.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }

        }
        else
        {
            string resStr = www.downloadHandler.text;
            Dictionary<string, object> resData = deserializeToDictionary(resStr);
            string status = resData["status"].ToString();
            if (status.ToLower() == "false")
            {
                callBack.result = false;
                // A refused withdrawal hands the reply's own code and msg to the caller, unlike
                // transport errors where code is the HTTP status.
                callBack.code = resData["code"].ToString();
                callBack.msg = resData["msg"].ToString();
            }
            if (status.ToLower() == "true")
            {
                callBack.result = true;
                // A successful withdrawal returns the updated user info; RedBagCount is then set
                // from its gold field, so the local count follows the reply.
                HNSingleton<PersonalInfo>
                     .Instance.PersonCenterUserInfos = JsonConvert.DeserializeObject<PersonCenterUserInfo>(JsonConvert.SerializeObject(resData["data"]));
                HNSingleton<PersonalInfo>.Instance.RedBagCount = HNSingleton<PersonalInfo>.Instance.PersonCenterUserInfos.gold;
            }
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }
        }
    }
    /// <summary>
    /// 提现记录
    /// </summary>
    public void RequestWithDrawRecord(RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallPostGetRecord(requestDataCallback));

    }
    IEnumerator CallPostGetRecord(RequestDataCallback requestDataCallback)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallPostGetRecord token is null");
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }
        WWWForm form = new WWWForm();
        UnityWebRequest www = UnityWebRequest.Post(WithDrawRecordUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData callBack = new RequestCallBackData();
        // This handler tests success first, the reverse order of most others, and treats any
        // status but true as failure.
        if (string.IsNullOrEmpty(www.error))
        {
            Dictionary<string, object> data = deserializeToDictionary(www.downloadHandler.text);
            if (data["status"].ToString().ToLower() == "true")
            {
                // The record list is parsed with LitJson's JsonMapper from JSON re-serialised by
                // Newtonsoft. It is passed to the caller in param instead of being stored on
                // PersonalInfo.
                List<WithDrawRecordData> withDrawRecordDatas = LitJson.JsonMapper.ToObject<List<WithDrawRecordData>>
                    (JsonConvert.SerializeObject(data["data"]));
                callBack.result = true;
                callBack.param = withDrawRecordDatas;
            }
            else
            {
                callBack.result = false;
            }
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }
        }
        else
        {
            callBack.result = false;
            // On Unauthorized the result set above is never delivered; LoginScene loads and the
            // coroutine ends.
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            if (requestDataCallback != null)
            {
                requestDataCallback(callBack);
            }

        }
    }
    /// <summary>
    /// 激励视频播放结束时调用接口通知服务器
    /// </summary>
    public void RequestRewardVideoPlayEnd(string reward_name, string reward_amount, string user_id,
                                                   string trans_id, string extra, RequestDataCallback requestCallBack)
    {
        Debug.Log("RequestRewardVideoPlayEnd");
        StartCoroutine(CallPostRewardVideoPlayEnd(reward_name, reward_amount, user_id, trans_id, extra, requestCallBack));
    }
    /// <summary>
    /// Signs and reports the end of a rewarded video, then drives the tracking events from the
    /// reply's isValid flag and ADCount.
    /// </summary>
    IEnumerator CallPostRewardVideoPlayEnd(string reward_name, string reward_amount, string user_id,
                                                   string trans_id, string extra, RequestDataCallback requestCallBack)
    {
        Debug.Log("RequestRewardVideoPlayEnd");
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("token error:" + token);
            yield break;

        }
        Debug.Log("RequestRewardVideoPlayEnd:start");
        // Local time text in a fixed format, used both inside the sign and as the time field.
        string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // Only the sign input upper-cases trans_id; the trans_id field below is sent exactly as
        // passed in.
        string sign = CreateMD5.AdToServerData(user_id, trans_id.ToUpper(), extra, time);
        WWWForm form = new WWWForm();
        form.AddField("reward_name", reward_name);
        form.AddField("reward_amount", reward_amount);
        form.AddField("user_id", user_id);
        form.AddField("trans_id", trans_id);
        form.AddField("extra", extra);
        form.AddField("time", time);
        form.AddField("sign", sign);
        Debug.Log("通知服务器视屏播放完毕：" + "reward_name   " + reward_name + "\n" +
            "reward_amount   " + reward_amount + "\n" +
            "user_id   " + user_id + "\n" +
            "trans_id   " + trans_id.ToUpper() + "\n" +
            "extra   " + extra + "\n" +
            "sign   " + sign + "\n" +
            "time:  " + time);


        UnityWebRequest www = UnityWebRequest.Post(RewardVideoPlayEndsUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData callBack = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            if (requestCallBack != null)
            {
                callBack.result = false;
                callBack.code = www.responseCode.ToString();
                requestCallBack(callBack);
            }
        }
        else
        {
            string resstr = www.downloadHandler.text;
            Debug.Log("rewardvideoend:" + resstr);
            // isValid is read from the top level of the reply, not from a data object. bool.Parse
            // accepts True or False in any letter case and throws on anything else, so a reply
            // without a boolean isValid stops the coroutine before any callback.
            bool isValid = bool.Parse(deserializeToDictionary(resstr)["isValid"].ToString());

            // Elapsed time since FirstLoginTime, in the units TimeManager.GetNowTimeInt uses.
            // offsetTime / 3600 < 24 is integer division, true for any value below 86400: 86399 /
            // 3600 = 23 passes, while 86400 / 3600 = 24 does not.
            int offsetTime = TimeManager.GetNowTimeInt() - HNSingleton<PersonalInfo>.Instance.FirstLoginTime;
            if (isValid)
            {
                // A valid reply fires event_3 and increments ADCount, and also fires event_4
                // inside the 86400 window. These updates happen before the callback, so the caller
                // already sees the new count.
                Tracking.Instance.setEvent("event_3", null);
                HNSingleton<PersonalInfo>.Instance.ADCount++;
                if (offsetTime / 3600 < 24)
                {
                    Tracking.Instance.setEvent("event_4", null);
                }
                // The caller gets only a flag and a fixed succ or fail text; no reward amount is
                // read from the reply.
                callBack.result = true;
                callBack.msg = "succ";
            }
            else
            {
                callBack.result = false;
                callBack.msg = "fail";
            }
            if (requestCallBack != null)
            {
                requestCallBack(callBack);
            }
            UnityEngine.Debug.Log("requestRewardVideoPlayEnd:" + isValid);

            // Milestone events are keyed to exact ADCount values inside the 86400 window: 1 gives
            // event_5, 5 gives event_6, 7 through 11 give event_7 through event_11, and 15 gives
            // event_12. These tests run after the callback and whatever isValid was.
            if (offsetTime / 3600 < 24)
            {
                if (HNSingleton<PersonalInfo>.Instance.ADCount == 1)
                {
                    Tracking.Instance.setEvent("event_5", null);
                }
                if (HNSingleton<PersonalInfo>.Instance.ADCount == 5)
                {
                    Tracking.Instance.setEvent("event_6", null);
                }
                if (HNSingleton<PersonalInfo>.Instance.ADCount == 7)
                {
                    Tracking.Instance.setEvent("event_7", null);
                }
                if (HNSingleton<PersonalInfo>.Instance.ADCount == 8)
                {
                    Tracking.Instance.setEvent("event_8", null);
                }
                if (HNSingleton<PersonalInfo>.Instance.ADCount == 9)
                {
                    Tracking.Instance.setEvent("event_9", null);
                }
                if (HNSingleton<PersonalInfo>.Instance.ADCount == 10)
                {
                    Tracking.Instance.setEvent("event_10", null);
                }
                if (HNSingleton<PersonalInfo>.Instance.ADCount == 11)
                {
                    Tracking.Instance.setEvent("event_11", null);
                }
                if (HNSingleton<PersonalInfo>.Instance.ADCount == 15)
                {
                    Tracking.Instance.setEvent("event_12", null);
                }
            }
            // For counts up to 15 a numbered event is sent, for example ADCount 3 sends
            // "ad_reward_success3"; this test ignores the 86400 window.
            if (HNSingleton<PersonalInfo>.Instance.ADCount <= 15)
            {
                BuriedPointCtl.SendTackEvent("ad_reward_success" + HNSingleton<PersonalInfo>.Instance.ADCount);
            }
        }

    }
    /// <summary>
    /// 激励视屏播放完毕验证
    /// </summary>
    public void RequestCheckAD(string code, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallPostCheckAD(code, requestConfigCallBack));
    }
    IEnumerator CallPostCheckAD(string code, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        // Posts only the verification code; the reward decision comes back as isVideoCurrency
        // inside data.
        form.AddField("code", code);
        UnityWebRequest www = UnityWebRequest.Post(CheckADUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            Dictionary<string, object> data = deserializeToDictionary(www.downloadHandler.text);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            if (status.ToLower() == "true")
            {
                backData.result = true;
                // The data object is re-read through the JSON round trip. isVideoCurrency arrives
                // as a number, and its text is parsed twice: once for the log and once for the
                // test.
                Dictionary<string, object> checkData = deserializeToDictionary(JsonConvert.SerializeObject(data["data"]));
                Debug.Log(" 激励视频播放完毕请求验证" + int.Parse(checkData["isVideoCurrency"].ToString()));
                // A value of 0 shows a message that today's video-coin limit is reached; any other
                // value shows one that a video coin was gained. Both dialogs are handed to
                // Loom.Instance().MainFunction as lambdas rather than opened directly.
                if (int.Parse(checkData["isVideoCurrency"].ToString()) == 0)
                {
                    Loom.Instance().MainFunction(()=> {
                        UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "今日视频币获取已达上限");
                    });
                }
                else {
                    Loom.Instance().MainFunction(() => {
                        UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "获得一个视频币");
                    });
                }
               
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }

            }
        }
    }
    public void RequestExpressRewardAd(AdType type, int rewardAmount, RequestDataCallback requestConfigCallBack)
    {
        // Logs the ad type and amount at error level as a trace, before anything is sent.
        Debug.LogError(string.Format("类型{0} 激励视屏广告金额{1}", type, rewardAmount));
        // AdType is cast to its underlying int before posting, so the server receives the enum's
        // numeric value, not its name.
        StartCoroutine(CallPostExpressRewardAd((int)type, rewardAmount, requestConfigCallBack));
    }
    /// <summary>
    /// Creates a rewarded-ad record and stores the returned data on PersonalInfo.
    /// </summary>
    IEnumerator CallPostExpressRewardAd(int type, int rewardAmount, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        // platform is a fixed literal; only rewardAmount and type vary per call.
        form.AddField("platform", "TOPon");
        form.AddField("rewardAmount", rewardAmount);
        form.AddField("type", type);
        UnityWebRequest www = UnityWebRequest.Post(ExpressRewardAdUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.LogError("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string resStr = www.downloadHandler.text;
            Debug.LogError("激励视屏广告创建返回数据" + resStr);
            Dictionary<string, object> resData = deserializeToDictionary(resStr);
            string status = resData["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = resData["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            if (status.ToLower() == "true")
            {
                backData.result = true;
                // The created advert record is stored on ExpressRewardAdDatas; the callback itself
                // carries only the result flag.
                HNSingleton<PersonalInfo>.Instance.ExpressRewardAdDatas = JsonConvert.DeserializeObject<ExpressRewardAdData>(JsonConvert.SerializeObject(resData["data"]));
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }

            }
        }
    }
   
    /// <summary>
    /// 获取媒体渠道
    /// </summary>
    public void RequestChannelAdvert(string channel, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallPostChannelAdvert(channel, requestConfigCallBack));
    }
    IEnumerator CallPostChannelAdvert(string channel, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallPostChannelAdvert token is null");
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }
        WWWForm form = new WWWForm();
        form.AddField("user_channel", channel);
        Debug.Log("当前渠道" + channel);
        UnityWebRequest www = UnityWebRequest.Post(GetChannelAdvertUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (string.IsNullOrEmpty(www.error) == false)
        {
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.msg = www.error;
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string ret = www.downloadHandler.text;
            Debug.Log("获取媒体渠道" + ret);
            Dictionary<string, object> data = deserializeToDictionary(ret);
            if (data["status"].ToString().ToLower() == "true")
            {
                backData.result = true;
                Debug.Log("AdvertIDData" + JsonConvert.SerializeObject(data["data"]));
                // The whole advert list replaces curAdvertIdDatas on each true reply.
                HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas = JsonConvert.DeserializeObject<List<AdvertIDData>>(JsonConvert.SerializeObject(data["data"]));
                if (HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas != null)
                {
                    // The first entry whose source_type is SplashAD has its application_id saved
                    // in PlayerPrefs under SplashADCode; when no such entry exists, the earlier
                    // saved value stays. Find runs twice with the same predicate, so both calls
                    // return the same entry.
                    if (HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas.Find(d => d.source_type == "SplashAD") != null)
                    {
                        PlayerPrefs.SetString("SplashADCode", HNSingleton<PersonalInfo>.Instance.curAdvertIdDatas.Find(d => d.source_type == "SplashAD").application_id);
                    }
                }


            }
            else
            {
                // Any status other than true is a failure here, carrying the reply's msg.
                backData.result = false;
                backData.msg = data["msg"].ToString();
            }
            if (requestConfigCallBack != null)
            {
                requestConfigCallBack(backData);
            }
        }
    }
    /// <summary>
    /// 请求用户数据
    /// </summary>
    public void RequestUserData(RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallPostUserData(requestDataCallback));
    }
    /// <summary>
    /// Fetches the player's profile and hands it to PersonalInfo.GetUserData.
    /// </summary>
    IEnumerator CallPostUserData(RequestDataCallback requestDataCallback)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallPostUserData token is null");
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }
        WWWForm form = new WWWForm();

        UnityWebRequest www = UnityWebRequest.Post(UserDataURL, form);

        www.SetRequestHeader("Authorization", "Bearer " + token);

        yield return www.SendWebRequest();

        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            // result and code are set before the 401 test. On 401 they are dropped and LoginScene
            // loads; any other error is passed on.
            backData.result = false;
            backData.code = www.responseCode.ToString();
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            else if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }

        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("请求用户数据" + retString);
            Dictionary<string, object> data = deserializeToDictionary(retString);

            // Only false is tested here; any other status text, true included, goes on to parse
            // the user data.
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
            }
            else
            {
                //解析玩家数据 存储        
                string userdata = JsonConvert.SerializeObject(data["data"] as Dictionary<string, object>);
                // The data value is cast with as to a dictionary before serialising; the JSON text
                // goes to GetUserData, and result becomes true only on that path.
                if (!string.IsNullOrEmpty(userdata))
                {
                    HNSingleton<PersonalInfo>.Instance.GetUserData(userdata);
                    backData.result = true;
                }
            }


            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }
        }
    }
    /// <summary>
    /// 获取云配置请求
    /// </summary>
    public void GetCloudConfigRequest()
    {
        StartCoroutine(CallCloudConfigBack());
    }
    /// <summary>
    /// Config file fetch with no callback; results go straight into PersonalInfo.
    /// </summary>
    IEnumerator CallCloudConfigBack()
    {
        // A GET with no token, so it can run before login.
        UnityWebRequest www = UnityWebRequest.Get(CloudConfigURL + "?t=" + TimeManager.GetNowTimeInt());
        // The elapsed counter restarts and the loading flag is raised before the request goes out,
        // so Update measures this request from its first frame.
        cloudConfigSeconds = 0;
        cloudConfigLoading = true;
        // Request and wait for the desired page.
        yield return www.SendWebRequest();
        // On error only a log line is written; cloudConfigLoading is cleared solely on the success
        // path below, so after an error it stays set.
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {

            string retString = www.downloadHandler.text;
            Dictionary<string, object> data = deserializeToDictionary(retString);
            // Each section is optional: a missing key leaves the matching PersonalInfo data as it
            // was, and a present one is passed to its Add method.
            if (data.ContainsKey("SystemConstant"))
            {
                // Newtonsoft re-serialises the section and LitJson's JsonMapper maps it to the
                // typed list, so the section must be a JSON array of objects.
                List<SystemConstantData> systemConstantDatas = JsonMapper.ToObject<List<SystemConstantData>>(JsonConvert.SerializeObject(data["SystemConstant"]));
                HNSingleton<PersonalInfo>.Instance.AddSystemConstant(systemConstantDatas);
            }
            if (data.ContainsKey("SystemLevel"))
            {
                List<SystemLevelData> systemLevelDatas = JsonMapper.ToObject<List<SystemLevelData>>(JsonConvert.SerializeObject(data["SystemLevel"]));
                HNSingleton<PersonalInfo>.Instance.AddSystemLevelData(systemLevelDatas);
            }

            cloudConfigLoading = false;

            // BroadcastPanel.Instance.SetData runs only after a successful parse, so it sees the
            // newly added constants and levels.
            BroadcastPanel.Instance.SetData();
        }
    }
    /// <summary>
    /// 游戏初始化数据
    /// </summary>
    public void GetGamesModuleInitRequest()
    {
        StartCoroutine(CallGamesModuleInitBack());
    }
    IEnumerator CallGamesModuleInitBack()
    {
        UnityWebRequest web = UnityWebRequest.Get(GamesModuleInitURL + "?t=" + TimeManager.GetNowTimeInt());
        // Same timing pattern as the cloud config: the flag is raised and the counter reset before
        // sending, and the flag is cleared only after a successful parse.
        moduleInitLoading = true;
        moduleInitSeconds = 0;
        yield return web.SendWebRequest();
        if (web.error != null)
        {
            UnityEngine.Debug.LogError(web.error);

        }
        else
        {
            string retString = web.downloadHandler.text;

            Dictionary<string, object> data = deserializeToDictionary(retString);
            if (data.ContainsKey("DailyLucky"))
            {
                List<PrizeWheelData> prizeWheelDatas = JsonMapper.ToObject<List<PrizeWheelData>>(JsonConvert.SerializeObject(data["DailyLucky"]));
                HNSingleton<PersonalInfo>.Instance.AddPrizeWheelData(prizeWheelDatas);
            }
            if (data.ContainsKey("DailyNewPlayerTask"))
            {
                // This section is a JSON object whose values are per-day task lists. JsonToList
                // drops its keys and keeps the values in enumeration order, giving the
                // List<List<DailyNewPlayerDayTask>> shape: {"1":[a],"2":[b,c]} becomes
                // [[a],[b,c]].
                List<List<DailyNewPlayerDayTask>> dailyNewPlayerTasks = JsonConvert.DeserializeObject<List<List<DailyNewPlayerDayTask>>>(JsonToList(JsonConvert.SerializeObject(data["DailyNewPlayerTask"])));
                HNSingleton<PersonalInfo>.Instance.AddDailyNewPlayerTask(dailyNewPlayerTasks);
            }

            if (data.ContainsKey("DaySign"))
            {
                // DaySign, OnlineRed and FamilyGet are also objects of entries flattened by
                // JsonToList before LitJson maps them. Their keys are discarded, and only the
                // order of the values remains.
                List<DaySignData> daySignDatas = JsonMapper.ToObject<List<DaySignData>>(JsonToList(JsonConvert.SerializeObject(data["DaySign"])));
                HNSingleton<PersonalInfo>.Instance.AddDaySignData(daySignDatas);
            }
            if (data.ContainsKey("OnlineRed"))
            {
                List<OnlineRedData> onlineRedDatas = JsonMapper.ToObject<List<OnlineRedData>>(JsonToList(JsonConvert.SerializeObject(data["OnlineRed"])));
                HNSingleton<PersonalInfo>.Instance.AddOnlineRedData(onlineRedDatas);
            }
            if (data.ContainsKey("FamilyGet"))
            {
                List<FamilyGetData> familyGetDatas = JsonMapper.ToObject<List<FamilyGetData>>(JsonToList(JsonConvert.SerializeObject(data["FamilyGet"])));
                HNSingleton<PersonalInfo>.Instance.AddFamilyGetData(familyGetDatas);
            }
            if (data.ContainsKey("GamesDifficult"))
            {
                // GamesDifficult is flattened the same way into a list of int lists, so
                // {"a":[1,2],"b":[3]} becomes [[1,2],[3]].
                List<List<int>> gamesDifficultDatas = JsonConvert.DeserializeObject<List<List<int>>>(JsonToList(JsonConvert.SerializeObject(data["GamesDifficult"])));
                HNSingleton<PersonalInfo>.Instance.AddGamesDifficultData(gamesDifficultDatas);
            }
            if (data.ContainsKey("DifficultPoint"))
            {
                // DifficultPoint, like SystemConstant, is mapped directly, so it must already be
                // an array.
                List<DifficultPointData> difficultPointDatas = JsonMapper.ToObject<List<DifficultPointData>>(JsonConvert.SerializeObject(data["DifficultPoint"]));
                HNSingleton<PersonalInfo>.Instance.AddDifficultPointData(difficultPointDatas);
            }
            if (data.ContainsKey("RankReward"))
            {
                // RankReward must be a plain JSON array of integers; it is not flattened.
                List<int> rankRewradDatas = JsonConvert.DeserializeObject<List<int>>(JsonConvert.SerializeObject(data["RankReward"]));
                HNSingleton<PersonalInfo>.Instance.AddRankReward(rankRewradDatas);
            }
            moduleInitLoading = false;
        }
    }
    /// <summary>
    /// 保存玩家游戏数据
    /// </summary>
    public void RequestSaveGameData(string Key, string value)
    {
        StartCoroutine(CallSaveGameDataBack(Key, value));
    }
    /// <summary>
    /// Saves one key/value pair under a signed key, reporting the outcome only in the log.
    /// </summary>
    IEnumerator CallSaveGameDataBack(string Key, string value)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallSaveGameDataBack token is null");
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }
        // The key hashes the stored Level, not the value being saved: MD5 of UserID, Level,
        // "Bearer ", token and time. For UserID 12, Level 3, token abc and time T, the text is
        // 123Bearer abcT.
        string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        string key = CreateMD5.GetMD5(string.Format("{0}{1}Bearer {2}{3}", HNSingleton<PersonalInfo>.Instance.UserID, HNSingleton<PersonalInfo>.Instance.Level,
                token, time));
        WWWForm form = new WWWForm();
        form.AddField("time", time);
        form.AddField("key", key);
        // The field name wraps Key in data[...], so Key "coins" posts as data[coins]; each call
        // saves one key.
        form.AddField("data[" + Key + "]", value);

        UnityWebRequest www = UnityWebRequest.Post(PlayerGameDataURL, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();

        // Saves take no callback: outcomes are only logged, and a 401 loads LoginScene.
        if (www.error != null)
        {
            UnityEngine.Debug.LogError("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }

        }
        else
        {

            string resStr = www.downloadHandler.text;
            UnityEngine.Debug.Log(resStr);
            Dictionary<string, object> resData = deserializeToDictionary(resStr);
            string status = resData["status"].ToString();
            if (status.ToLower() == "true")
            {
                UnityEngine.Debug.Log("数据上传成功");
            }
            if (status.ToLower() == "false")
            {
                UnityEngine.Debug.Log("数据上传失败");
            }
        }
    }
    /// <summary>
    /// 获取玩家游戏数据
    /// </summary>
    public void GetPlayerSaveGameDatas(RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallGetPlayerSaveGameDatasBack(requestDataCallback));
    }
    IEnumerator CallGetPlayerSaveGameDatasBack(RequestDataCallback requestDataCallback)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("CallGetPlayerSaveGameDatasBack token is null");
            UIToolsTip.Instance.OpenDialog(DialogType.OK, "token IS Null!!!");
            yield break;
        }
        WWWForm form = new WWWForm();
        UnityWebRequest www = UnityWebRequest.Post(GetPlayerGameDataURL, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData callBackData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.LogError("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }
            // Transport errors other than 401 still reach the callback below, with a fixed
            // network-error message and the HTTP code.
            callBackData.result = false;
            callBackData.msg = "网络连接错误";
            callBackData.code = www.responseCode.ToString();
        }
        else
        {
            string resStr = www.downloadHandler.text;
            UnityEngine.Debug.Log("CallGetPlayerSaveGameDatasBack" + resStr);

            Dictionary<string, object> resData = deserializeToDictionary(resStr);
            string status = resData["status"].ToString();
            // bool.Parse takes the status text as-is: True or False in any case parse, while other
            // text throws and the callback never runs.
            callBackData.result = bool.Parse(status);
            if (callBackData.result)
            {
                // An empty JSON array means no saved data, so param is null; otherwise param holds
                // data as parsed, a Dictionary when it was an object.
                if (JsonConvert.SerializeObject(resData["data"]) == "[]")
                {
                    callBackData.param = null;
                }
                else
                {
                    callBackData.param = resData["data"];
                }
            }
            else
            {
                callBackData.param = null;
            }
        }
        // One shared callback for both branches, reached unless the 401 path ended the coroutine.
        if (requestDataCallback != null)
        {
            requestDataCallback(callBackData);
        }
    }

    /// <summary>
    /// Loading flag and elapsed seconds for the module-init GET; CallGamesModuleInitBack sets them,
    /// and Update advances the seconds while the flag is set.
    /// </summary>
    bool moduleInitLoading;
    float moduleInitSeconds;
    public void GetLoginRequest(string openid, RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallLoginBack(openid, requestDataCallback));
    }
    /// <summary>
    /// Login by openid: no token is needed, and on success the reply's TokenID becomes the token
    /// for later requests.
    /// </summary>
    IEnumerator CallLoginBack(string openid, RequestDataCallback requestDataCallback)
    {
        WWWForm form = new WWWForm();
        form.AddField("openid", openid);

        UnityWebRequest www = UnityWebRequest.Post(LoginURL, form);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            // On a transport error only msg is filled; result and code are left as
            // RequestCallBackData's defaults.
            if (requestDataCallback != null)
            {
                backData.msg = www.error;
                requestDataCallback(backData);
            }

        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("LoginRequest:" + "info+" + retString);
            Dictionary<string, object> data = deserializeToDictionary(retString);

            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }
            }
            else
            {
                backData.result = true;
                // param is a boxed bool saying whether data was non-null, not the data itself.
                backData.param = data["data"] != null;
                //解析wechatData     
                Dictionary<string, object> wechatData = data["data"] as Dictionary<string, object>;
                //Token
                Token = wechatData["TokenID"].ToString();
                // The token is saved under the PlayerPrefs key Token, the same key most of the
                // other login coroutines write and several 401 handlers delete.
                PlayerPrefs.SetString("Token", Token);

                // UserID is stored on PersonalInfo, where the signed requests for level, score,
                // save and red read it for their keys.
                HNSingleton<PersonalInfo>.Instance.UserID = wechatData["UserID"].ToString();
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }
            }
        }
    }
    public void WXLoginRequest(string code, string appid, RequestDataCallback requestDataCallback)
    {
        StartCoroutine(PostLoginWXLogin(code, appid, requestDataCallback));
    }
    /// <summary>
    /// Login with a code and appid; the reply supplies the token and optional profile fields.
    /// </summary>
    IEnumerator PostLoginWXLogin(string code, string appid, RequestDataCallback requestDataCallback)
    {
        WWWForm form = new WWWForm();
        // invite_id is always sent empty from here.
        string invite_id = "";//邀请ID
        string source = ConfigParameters.instance.CurChannel;
        // device_no falls back to a fixed literal when TalkingDataGA returns nothing, so the field
        // is never sent empty.
        string device_no = TalkingDataGA.GetDeviceId();
        if (string.IsNullOrEmpty(device_no))
        {
            device_no = "123";
        }
        form.AddField("code", code);
        form.AddField("appid", appid);
        form.AddField("invite_id", invite_id);
        form.AddField("source", source);
        form.AddField("device_no", device_no);
        UnityWebRequest www = UnityWebRequest.Post(WXLoginURL, form);

        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {

            Debug.Log("Error:" + www.error);
            backData.result = false;
            backData.msg = www.error;
            backData.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }

        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("WXLogin" + retString);
            Dictionary<string, object> data = deserializeToDictionary(retString);

            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                requestDataCallback?.Invoke(backData);

                yield break;
            }


            // Reply shape: data holds a token object and a wechatData object. Both must be
            // objects, or the login fails with a message before anything is stored.
            Dictionary<string, object> wechatData = data["data"] as Dictionary<string, object>;

            Dictionary<string, object> tokeninfo = wechatData["token"] as Dictionary<string, object>;
            Dictionary<string, object> userData = wechatData["wechatData"] as Dictionary<string, object>;
            if (tokeninfo == null || userData == null)
            {
                backData.result = false;
                backData.msg = "jsonToken或者wechatData 包数据没有发送";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

                yield break;
            }

            // TokenID is read without a ContainsKey test, while isNew and the profile fields are
            // each optional.
            token = tokeninfo["TokenID"].ToString();

            if (tokeninfo.ContainsKey("isNew"))
            {
                // isNew is true only for the numeric text 1; any other integer gives false, and
                // non-integer text makes int.Parse throw.
                HNSingleton<PersonalInfo>.Instance.IsNewUser = int.Parse(tokeninfo["isNew"].ToString()) == 1;
            }
            if (userData.ContainsKey("unionid"))
            {
                HNSingleton<PersonalInfo>.Instance.Unionid = userData["unionid"].ToString();
            }
            if (userData.ContainsKey("nickname"))
            {
                HNSingleton<PersonalInfo>.Instance.UserName = userData["nickname"].ToString();
            }
            if (userData.ContainsKey("headimgurl"))
            {
                HNSingleton<PersonalInfo>.Instance.Avatar = userData["headimgurl"].ToString();

            }
            // The token is saved and login tracking runs before the emptiness check below, so an
            // empty TokenID is still written to PlayerPrefs before result false goes to the
            // caller.
            PlayerPrefs.SetString("Token", Token);
            Tracking.Instance.login("Token");
            if (token == null || token.Length == 0)
            {
                backData.result = false;
                backData.msg = "_token错误";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

                yield break;
            }
            else
            {
                backData.result = true;
                if (userData.ContainsKey("nickname")) HNSingleton<PersonalInfo>.Instance.UserName = userData["nickname"].ToString();
                if (userData.ContainsKey("headimgurl")) HNSingleton<PersonalInfo>.Instance.Avatar = userData["headimgurl"].ToString();
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

            }
        }
    }
    public void WXListLoginRequest(string code, string appid, int ClientID, RequestDataCallback requestDataCallback)
    {
        StartCoroutine(PostLoginWXListLogin(code, appid, ClientID, requestDataCallback));
    }
    /// <summary>
    /// Exchanges code and appid on the DoClientName host for a token read from the reply's top
    /// level.
    /// </summary>
    IEnumerator PostLoginWXListLogin(string code, string appid, int ClientID, RequestDataCallback requestDataCallback)
    {
        WWWForm form = new WWWForm();
        // The main base address is sent as the domain field alongside code and appid.
        string domain = DoMainName;
        form.AddField("code", code);
        form.AddField("appid", appid);
        form.AddField("domain", domain);
        string url = DoClientName + "/go/getUserInfo";
        // ClientID 2 uses the go/getUserInfo path and every other value code2token.php; the
        // assignment above is always replaced.
        if (ClientID == 2)
        {
            url = DoClientName + "/go/getUserInfo";
        }
        else
        {
            url = DoClientName + "/code2token.php";
        }
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UnityEngine.Debug.Log("000000000");
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("11111111");
            Debug.Log("Error:" + www.error);
            backData.result = false;
            backData.msg = www.error;
            backData.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }
            
        }
        else
        {
            UnityEngine.Debug.Log("2222222");
            string retString = www.downloadHandler.text;
            Debug.Log("PostLoginWXLogin" + retString);
            Dictionary<string, object> reply = deserializeToDictionary(retString);
            // Success needs three things: a status key, its text equal to success in any case, and
            // a token key at the top level. Anything missing gives result false, with the reply's
            // message when one exists.
            if (reply.ContainsKey("status") && reply["status"].ToString().ToLower() == "success" && reply.ContainsKey("token"))
            {
                // Only the in-memory token is set here; unlike the other logins, nothing is
                // written to PlayerPrefs and no profile fields are read.
                token = reply["token"].ToString();
                backData.result = true;
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                    // Waits one frame after the callback; nothing follows, so the coroutine then
                    // ends.
                    yield return null;
                }
            }
            else
            {
                backData.result = false;
                if (reply.ContainsKey("message"))
                {
                    backData.msg = reply["message"].ToString();
                }
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                    yield return null;
                }
            }
        }
    }
    /// <summary>
    /// 获取玩家游戏状态
    /// </summary>
    public void RequestWXLoginState(int ClientID, RequestDataCallback requestDataCallback)
    {
        StartCoroutine(PostWXLoginState(ClientID, requestDataCallback));
    }
    IEnumerator PostWXLoginState(int ClientID, RequestDataCallback requestDataCallback)
    {
        WWWForm form = new WWWForm();
        // The token goes in the form body, not an Authorization header, and is sent even when
        // empty.
        form.AddField("token", token);
        string url = DoClientName + "go/getUserStatus";
        // Same ClientID switch as the login call: 2 selects go/getUserStatus, and anything else
        // selects tokenStatus.php.
        if (ClientID == 2)
        {
            url = DoClientName + "/go/getUserStatus";
        }
        else
        {
            url = DoClientName + "/tokenStatus.php";
        }
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {

            Debug.Log("Error:" + www.error);
            backData.result = false;
            backData.msg = www.error;
            backData.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }

        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("PostWXLoginState" + retString);
            Dictionary<string, object> reply = deserializeToDictionary(retString);
            // result true means only that a code key was present; the code's text is passed on for
            // the caller to interpret.
            if (reply.ContainsKey("code"))
            {
                backData.result = true;
                backData.code = reply["code"].ToString();
            }
            else
            {
                backData.result = false;

            }
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);

            }
        }
    }

    /// <summary>
    /// 微信从服务器获取玩家数据
    /// </summary>
    public void WXListPlayerDataRequest(RequestDataCallback requestDataCallback)
    {
        StartCoroutine(PostWXListPlayerData(requestDataCallback));
    }
    /// <summary>
    /// Posts the current token with channel and device fields to WXRegisterUrL and reads the same
    /// token and wechatData reply shape as PostLoginWXLogin.
    /// </summary>
    IEnumerator PostWXListPlayerData(RequestDataCallback requestDataCallback)
    {
        WWWForm form = new WWWForm();
        string invite_id = "";//邀请ID
        string source = ConfigParameters.instance.CurChannel;

        string device_no = TalkingDataGA.GetDeviceId();

        if (string.IsNullOrEmpty(device_no))
        {
            device_no = "123";
        }
        // Sends whatever token currently holds, for example the one PostLoginWXListLogin set, in
        // the form body.
        form.AddField("token", token);
        form.AddField("source", source);
        form.AddField("invite_id", invite_id);
        form.AddField("device_no", device_no);
        UnityWebRequest www = UnityWebRequest.Post(WXRegisterUrL, form);

        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {

            Debug.Log("Error:" + www.error);
            backData.result = false;
            backData.msg = www.error;
            backData.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }

        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("PostWXListPlayerData" + retString);
            Dictionary<string, object> data = deserializeToDictionary(retString);

            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                // On failure the reply's code, not its msg, is passed as msg.
                backData.msg = data["code"].ToString();
                requestDataCallback?.Invoke(backData);

                yield break;
            }


            Dictionary<string, object> wechatData = data["data"] as Dictionary<string, object>;

            Dictionary<string, object> tokeninfo = wechatData["token"] as Dictionary<string, object>;
            Dictionary<string, object> userData = wechatData["wechatData"] as Dictionary<string, object>;
            if (tokeninfo == null || userData == null)
            {
                backData.result = false;
                backData.msg = "jsonToken或者wechatData 包数据没有发送";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }
                yield break;
            }
            // A TokenID in the reply replaces both the in-memory token and the saved one. Without
            // it, the saved Token key is deleted but the in-memory token from the earlier step is
            // kept, so the emptiness check below can still pass.
            if (tokeninfo.ContainsKey("TokenID"))
            {
                token = tokeninfo["TokenID"].ToString();
                PlayerPrefs.SetString("Token", token);
                Debug.Log("微信登录成功后给的Token");
            }
            else
            {
                if (PlayerPrefs.HasKey("Token"))
                {
                    PlayerPrefs.DeleteKey("Token");
                }
            }


            if (tokeninfo.ContainsKey("isNew"))
            {
                HNSingleton<PersonalInfo>.Instance.IsNewUser = int.Parse(tokeninfo["isNew"].ToString()) == 1;
            }
            if (userData.ContainsKey("unionid"))
            {
                HNSingleton<PersonalInfo>.Instance.Unionid = userData["unionid"].ToString();
            }
            if (userData.ContainsKey("nickname"))
            {
                HNSingleton<PersonalInfo>.Instance.UserName = userData["nickname"].ToString();
            }
            if (userData.ContainsKey("headimgurl"))
            {
                HNSingleton<PersonalInfo>.Instance.Avatar = userData["headimgurl"].ToString();
            }
            // Tracking runs before the emptiness check, as in the other logins.
            Tracking.Instance.login("Token");
            if (token == null || token.Length == 0)
            {
                backData.result = false;
                backData.msg = "_token错误";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }
                yield break;
            }

            backData.result = true;
            if (userData.ContainsKey("nickname")) HNSingleton<PersonalInfo>.Instance.UserName = userData["nickname"].ToString();
            if (userData.ContainsKey("headimgurl")) HNSingleton<PersonalInfo>.Instance.Avatar = userData["headimgurl"].ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }

        }
    }



    /// <summary>
    /// 匿名登入
    /// </summary>

    public void AnonymousLoginWXLoginRequest(string code, string appid, RequestDataCallback requestDataCallback)
    {
        Debug.Log("WXLoginRequest");
        StartCoroutine(PostAnonymousLoginWXLogin(code, appid, requestDataCallback));
    }
    /// <summary>
    /// Posts to WXBindURL with the current bearer token, so it runs on top of an existing login; a
    /// successful reply replaces that token with the one it returns.
    /// </summary>
    IEnumerator PostAnonymousLoginWXLogin(string code, string appid, RequestDataCallback requestDataCallback)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        form.AddField("appid", appid);
        UnityWebRequest www = UnityWebRequest.Post(WXBindURL, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            Debug.Log("Error:" + www.error);
            backData.result = false;
            backData.msg = www.error;
            backData.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }

        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("WXLogin" + retString);
            Dictionary<string, object> data = deserializeToDictionary(retString);

            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                // As in PostWXListPlayerData, a failed status puts the reply's code into msg.
                backData.msg = data["code"].ToString();
                requestDataCallback?.Invoke(backData);

                yield break;
            }


            Dictionary<string, object> wechatData = data["data"] as Dictionary<string, object>;

            Dictionary<string, object> tokeninfo = wechatData["token"] as Dictionary<string, object>;
            Dictionary<string, object> userData = wechatData["wechatData"] as Dictionary<string, object>;
            if (tokeninfo == null || userData == null)
            {
                backData.result = false;
                backData.msg = "jsonToken或者wechatData 包数据没有发送";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

                yield break;
            }
            token = tokeninfo["TokenID"].ToString();

            if (tokeninfo.ContainsKey("isNew"))
            {
                HNSingleton<PersonalInfo>.Instance.IsNewUser = int.Parse(tokeninfo["isNew"].ToString()) == 1;
            }
            if (userData.ContainsKey("unionid"))
            {
                HNSingleton<PersonalInfo>.Instance.Unionid = userData["unionid"].ToString();
            }
            if (userData.ContainsKey("nickname"))
            {
                HNSingleton<PersonalInfo>.Instance.UserName = userData["nickname"].ToString();
            }
            if (userData.ContainsKey("headimgurl"))
            {
                HNSingleton<PersonalInfo>.Instance.Avatar = userData["headimgurl"].ToString();
            }
            // Saved and tracked before the emptiness check, the same order as in PostLoginWXLogin.
            PlayerPrefs.SetString("Token", Token);
            Tracking.Instance.login("Token");
            if (token == null || token.Length == 0)
            {
                backData.result = false;
                backData.msg = "_token错误";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

                yield break;
            }
            else
            {
                backData.result = true;
                if (userData.ContainsKey("nickname")) HNSingleton<PersonalInfo>.Instance.UserName = userData["nickname"].ToString();
                if (userData.ContainsKey("headimgurl")) HNSingleton<PersonalInfo>.Instance.Avatar = userData["headimgurl"].ToString();
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

            }
        }
    }

    /// <summary>
    /// 匿名登入
    /// </summary>

    public void AnonymousLoginRequest(string device_no, RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallAnonymousLogin(device_no, requestDataCallback));
    }
    /// <summary>
    /// Device-based login: the caller supplies device_no, and the reply's TokenID sits directly
    /// under data rather than inside a token object.
    /// </summary>
    IEnumerator CallAnonymousLogin(string device_no, RequestDataCallback requestDataCallback)
    {

        WWWForm form = new WWWForm();
        string invite_id = "";//邀请ID
        string source = ConfigParameters.instance.CurChannel;
        form.AddField("source", source);
        form.AddField("invite_id", invite_id);
        form.AddField("device_no", device_no);
        UnityWebRequest www = UnityWebRequest.Post(AnonymousLoginURL, form);

        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {

            Debug.Log("Error:" + www.error);
            backData.result = false;
            backData.msg = www.error;
            backData.code = www.responseCode.ToString();
            requestDataCallback?.Invoke(backData);

        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("CallAnonymousLogin" + retString);
            Dictionary<string, object> data = deserializeToDictionary(retString);

            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                requestDataCallback?.Invoke(backData);

                yield break;
            }


            Dictionary<string, object> wechatData = data["data"] as Dictionary<string, object>;

            if (wechatData.ContainsKey("TokenID"))
            {
                // Assigned through Token, then checked through token; both name the same field.
                Token = wechatData["TokenID"].ToString();
                if (token == null || token.Length == 0)
                {
                    backData.result = false;
                    backData.msg = "_token错误";
                    requestDataCallback?.Invoke(backData);

                    yield break;
                }
                else
                {
                    backData.result = true;
                    // On this path the token is saved only after it passes the emptiness check.
                    PlayerPrefs.SetString("Token", Token);
                    Tracking.Instance.login("Token");
                    requestDataCallback?.Invoke(backData);
                }
            }
            else
            {
                backData.result = false;
                backData.msg = "jsonToken或者wechatData 包数据没有发送";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

                yield break;
            }

        }
    }
    /// <summary>
    /// 苹果登录
    /// </summary>
    public void AppleLoginRequest(string userid, string idtoken, RequestDataCallback requestDataCallback)
    {
        Debug.Log("AppleLoginRequest");
        StartCoroutine(PostAppleLogin(userid, idtoken, requestDataCallback));
    }
    IEnumerator PostAppleLogin(string userid, string idtoken, RequestDataCallback requestDataCallback)
    {
        WWWForm form = new WWWForm();
        // The userid argument is posted under issuer, and idtoken under identityToken.
        form.AddField("issuer", userid);
        form.AddField("identityToken", idtoken);
        string invite_id = "";//邀请ID
        string source = ConfigParameters.instance.CurChannel;
        form.AddField("invite_id", invite_id);
        form.AddField("source", source);
        UnityWebRequest www = UnityWebRequest.Post(AppleLoginURL, form);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            Debug.Log("Error:" + www.error);
            backData.result = false;
            backData.code = www.responseCode.ToString();
            if (requestDataCallback != null)
            {
                requestDataCallback(backData);
            }

        }
        else
        {
            string retString = www.downloadHandler.text;
            Debug.Log("applelogin:" + retString);
            Dictionary<string, object> data = deserializeToDictionary(retString);

            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }
                yield break;
            }


            Dictionary<string, object> wechatData = data["data"] as Dictionary<string, object>;
            // A missing or non-object data ends with result false and no message.
            if (wechatData == null)
            {
                backData.result = false;
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }
                yield break;
            }
            // Only the token object is required; no profile fields are read from this reply.
            Dictionary<string, object> tokeninfo = wechatData["token"] as Dictionary<string, object>;

            if (tokeninfo == null)
            {
                backData.result = false;
                backData.msg = "jsonToken 包数据没有发送";
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

                yield break;
            }

            token = tokeninfo["TokenID"].ToString();
            // Logs only whether a token arrived, not its value.
            Debug.Log("AppleLogin token received:" + !string.IsNullOrEmpty(token));
            PlayerPrefs.SetString("Token", Token);
            Tracking.Instance.login("Token");

            if (token == null || token.Length == 0)
            {
                backData.result = false;
                backData.msg = "_token错误";

                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

                yield break;
            }
            else
            {
                backData.result = true;
                if (requestDataCallback != null)
                {
                    requestDataCallback(backData);
                }

            }
        }
    }
    public void RequestUserRanking(int score, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallUserRankingBack(score, requestConfigCallBack));
    }
    /// <summary>
    /// Submits a score and stores the returned ranking entry on PersonalInfo.
    /// </summary>
    IEnumerator CallUserRankingBack(int score, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        form.AddField("score", score);
        UnityWebRequest www = UnityWebRequest.Post(UserRankingUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                // From here on, the 401 handlers also delete the saved Token key after starting
                // the LoginScene load. The deletion still runs because LoadScene completes on a
                // later frame.
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                Debug.Log("CallUserRankingBack:" + result);
                string useData = JsonConvert.SerializeObject(data["data"]);
                // An empty JSON array in data means no ranking: result is switched back to false
                // and curRankingDatas cleared, while the callback still runs.
                if (useData == "[]")
                {
                    backData.result = false;
                    HNSingleton<PersonalInfo>.Instance.curRankingDatas = null;
                }
                else
                {
                    HNSingleton<PersonalInfo>.Instance.curRankingDatas = JsonConvert.DeserializeObject<RankingData>(useData);
                }
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }



        }
    }
    public void RequestUserRankingList(RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallUserRankingListBack(requestConfigCallBack));
    }
    IEnumerator CallUserRankingListBack(RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();

        UnityWebRequest www = UnityWebRequest.Post(UserRankingListUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Debug.Log("CallUserRankingListBack:" + result);
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                string useData = JsonConvert.SerializeObject(data["data"]);
                // The ranking set replaces rankAllData, and the total, week and day lists are then
                // each sorted.
                HNSingleton<PersonalInfo>.Instance.rankAllData = JsonConvert.DeserializeObject<RankAllData>(useData);
                //从小到大排序
                if (HNSingleton<PersonalInfo>.Instance.rankAllData.RankTotal.RankList.Count > 0)
                {
                    // Ascending Index order, with Count > 0 skipping empty lists. List.Sort is not
                    // stable, so entries with equal Index may swap places.
                    HNSingleton<PersonalInfo>.Instance.rankAllData.RankTotal.RankList.Sort((x, y) => { return x.Index.CompareTo(y.Index); });
                }
                if (HNSingleton<PersonalInfo>.Instance.rankAllData.RankWeek.RankList.Count > 0)
                {
                    HNSingleton<PersonalInfo>.Instance.rankAllData.RankWeek.RankList.Sort((x, y) => { return x.Index.CompareTo(y.Index); });

                }
                if (HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList.Count > 0)
                {
                    HNSingleton<PersonalInfo>.Instance.rankAllData.RankDay.RankList.Sort((x, y) => { return x.Index.CompareTo(y.Index); });
                }

                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }

        }
    }
    public void UpdateGameRecording(int DesCount, int GameTime, int UseRotateCount, int UseRefreshCount, int UseReviveCount, int PlaceCount, int score, int red, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallGameRecording(DesCount, GameTime, UseRotateCount, UseRefreshCount, UseReviveCount, PlaceCount, score, red, requestConfigCallBack));
    }
    IEnumerator CallGameRecording(int DesCount, int GameTime, int UseRotateCount, int UseRefreshCount, int UseReviveCount, int PlaceCount, int score, int red, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        // Form keys mirror the parameter names except score and red, which go out as Score and
        // Red.
        form.AddField("DesCount", DesCount);
        form.AddField("GameTime", GameTime);
        form.AddField("UseRotateCount", UseRotateCount);
        form.AddField("UseRefreshCount", UseRefreshCount);
        form.AddField("UseReviveCount", UseReviveCount);
        form.AddField("PlaceCount", PlaceCount);
        form.AddField("Score", score);
        form.AddField("Red", red);

        UnityWebRequest www = UnityWebRequest.Post(UpdateGameRecordingURL, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                Debug.Log("上传成功");
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
        }
    }
    /// <summary>
    /// 更新玩家最高分接口
    /// </summary>
    public void UpdateUserScorc(int score, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallUserScorcBack(score, requestConfigCallBack));
    }
    IEnumerator CallUserScorcBack(int score, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        Debug.Log(time);
        // Same key scheme as the level update, with score in place of level: UserID 12, score 500,
        // token abc and time T hash the text 12500Bearer abcT.
        string key = CreateMD5.GetMD5(string.Format("{0}{1}Bearer {2}{3}", HNSingleton<PersonalInfo>.Instance.UserID, score, token, time));
        WWWForm form = new WWWForm();
        form.AddField("score", score);
        form.AddField("time", time);
        form.AddField("key", key);
        UnityWebRequest www = UnityWebRequest.Post(UserScorcUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                Debug.Log("CallUserRankingBack:" + result);
                string useData = JsonConvert.SerializeObject(data["data"]);
                // An empty-array reply clears updateUserDatas and reports result false; any other
                // data is parsed as UpdateUserScoreData.
                if (useData == "[]")
                {
                    backData.result = false;
                    HNSingleton<PersonalInfo>.Instance.updateUserDatas = null;
                }
                else
                {
                    HNSingleton<PersonalInfo>.Instance.updateUserDatas = JsonConvert.DeserializeObject<UpdateUserScoreData>(useData);
                }
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
        }
    }
    public void WXQRcodeRequest(RequestDataCallback requestDataCallback)
    {
        StartCoroutine(CallWXQRcode(requestDataCallback));
    }
    IEnumerator CallWXQRcode(RequestDataCallback requestDataCallback)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("token error:" + token);
            yield break;

        }
        Debug.Log("RequestRewardVideoPlayEnd:start");
        WWWForm form = new WWWForm();
        UnityWebRequest www = UnityWebRequest.Post(WXQRCodeUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData callBack = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestDataCallback != null)
            {
                callBack.result = false;
                callBack.code = www.responseCode.ToString();
                requestDataCallback(callBack);
            }
        }
        else
        {
            string resstr = www.downloadHandler.text;
            Dictionary<string, object> resData = deserializeToDictionary(resstr);
            string status = resData["status"].ToString();
            if (status.ToLower() == "false")
            {
                callBack.result = false;
                callBack.msg = resData["msg"].ToString();
                // A refusal carries both the reply's msg and its code.
                callBack.code = resData["code"].ToString();
                if (requestDataCallback != null)
                {
                    requestDataCallback(callBack);
                }
            }
            if (status.ToLower() == "true")
            {
                callBack.msg = resData["msg"].ToString();
                callBack.result = true;
                Dictionary<string, object> data = deserializeToDictionary(JsonConvert.SerializeObject(resData["data"]));
                Debug.Log(data["qrcode"].ToString());
                // param is the qrcode value exactly as parsed, and msg is filled from the reply on
                // success too.
                callBack.param = data["qrcode"];
                if (requestDataCallback != null)
                {
                    requestDataCallback(callBack);
                }

            }

        }


    }

    //获取历史排行榜数据
    public void RequestLastRanking(RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallLastRankingBack(requestConfigCallBack));
    }
    IEnumerator CallLastRankingBack(RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();

        UnityWebRequest www = UnityWebRequest.Post(LastRankListUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Debug.Log("CallLastRankListBack:" + result);
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                string useData = JsonConvert.SerializeObject(data["data"]);
                // History data replaces historyRankAllDatas. RankWeek and RankDay are lists of
                // periods, and each period's RankList is sorted by Index ascending.
                HNSingleton<PersonalInfo>.Instance.historyRankAllDatas = JsonConvert.DeserializeObject<HistoryRankAllData>(useData);
                for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek.Count; i++)
                {
                    if (HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[i].RankList.Count > 0)
                    {
                        HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankWeek[i].RankList.Sort((x, y) => { return x.Index.CompareTo(y.Index); });

                    }
                }
                for (int i = 0; i < HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay.Count; i++)
                {
                    if (HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[i].RankList.Count > 0)
                    {
                        HNSingleton<PersonalInfo>.Instance.historyRankAllDatas.RankDay[i].RankList.Sort((x, y) => { return x.Index.CompareTo(y.Index); });
                    }
                }

                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }



        }
    }
    public void RequestRankPool(RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallRankPoolBack(requestConfigCallBack));
    }
    IEnumerator CallRankPoolBack(RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();

        UnityWebRequest www = UnityWebRequest.Post(RankPoolUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Debug.Log("CallRankPoolBack:" + result);
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                string useData = JsonConvert.SerializeObject(data["data"]);
                // The whole pool configuration replaces rankPoolAllDatas; the callback carries
                // only the flag.
                HNSingleton<PersonalInfo>.Instance.rankPoolAllDatas = JsonConvert.DeserializeObject<RankPoolAllData>(useData);

                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }



        }
    }
    public void GetRankPayment(int cash_id, int amount, string cycle, RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallRankPaymentBack(cash_id, amount, cycle, requestConfigCallBack));
    }
    /// <summary>
    /// Enters a rank payment and returns the server's order ID to the caller.
    /// </summary>
    IEnumerator CallRankPaymentBack(int cash_id, int amount, string cycle, RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        form.AddField("cash_id", cash_id);
        form.AddField("amount", amount);
        // cycle is a string while cash_id and amount are ints; all three go in as form fields.
        form.AddField("cycle", cycle);
        UnityWebRequest www = UnityWebRequest.Post(RankPaymentUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                Debug.Log("CallRankPoolBack:" + result);
                Dictionary<string, object> orderData = deserializeToDictionary(JsonConvert.SerializeObject(data["data"]));
                // The order ID from data goes to the caller in param, along with the reply's msg.
                backData.param = orderData["orderID"];
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }



        }
    }

    /// <summary>
    /// 游戏通知
    /// </summary>
    public void RequestGameBroadcast(RequestDataCallback requestConfigCallBack)
    {
        StartCoroutine(CallGameBroadcastBack(requestConfigCallBack));
    }
    IEnumerator CallGameBroadcastBack(RequestDataCallback requestConfigCallBack)
    {
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();

        UnityWebRequest www = UnityWebRequest.Post(GameBroadcastUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                Debug.Log("CallGameBroadcastBack:" + result);


                // param is data as parsed: a Dictionary for an object, or the Newtonsoft array
                // type for an array, since deserializeToDictionary converts only objects.
                backData.param = data["data"];
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }



        }
    }

    public void ReportADData(string adType, int itype, string ad_price, string ad_currency, string note, RequestDataCallback requestConfigCallBack = null)
    {
        // requestConfigCallBack defaults to null, so reports can be sent without listening for the
        // outcome.
        StartCoroutine(CallReportADData(
            adType, itype, ad_price, ad_currency, note
            , requestConfigCallBack));
    }
    IEnumerator CallReportADData(string ad_type, int itype, string ad_price, string ad_currency, string note
         , RequestDataCallback requestConfigCallBack)
    {

        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError(token);
            yield break;
        }
        WWWForm form = new WWWForm();
        // The parameter itype is posted under type, while ad_price and ad_currency are posted as
        // text.
        form.AddField("ad_type", ad_type);
        form.AddField("type", itype);
        form.AddField("ad_price", ad_price);

        form.AddField("ad_currency", ad_currency);

        form.AddField("note", note);

        UnityWebRequest www = UnityWebRequest.Post(ADReportUrl, form);
        www.SetRequestHeader("Authorization", "Bearer " + token);
        yield return www.SendWebRequest();
        RequestCallBackData backData = new RequestCallBackData();
        if (www.error != null)
        {
            UnityEngine.Debug.Log("error:" + www.error);
            if (www.responseCode == (long)System.Net.HttpStatusCode.Unauthorized)
            {
                SceneManager.LoadScene("LoginScene");
                PlayerPrefs.DeleteKey("Token");
                yield break;
            }
            if (requestConfigCallBack != null)
            {
                backData.result = false;
                backData.code = www.responseCode.ToString();
                requestConfigCallBack(backData);
            }
        }
        else
        {
            string result = www.downloadHandler.text;
            Debug.Log("rsp:" + result);
            Dictionary<string, object> data = deserializeToDictionary(result);
            string status = data["status"].ToString();
            if (status.ToLower() == "false")
            {
                backData.result = false;
                backData.msg = data["msg"].ToString();
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
            else
            {
                backData.result = true;
                if (requestConfigCallBack != null)
                {
                    requestConfigCallBack(backData);
                }
            }
        }
    }

    /// <summary>
    /// Parses a JSON object into Dictionary&lt;string, object&gt;, recursing into nested objects so
    /// callers can use casts and key lookups at any depth. Arrays are left as Newtonsoft arrays,
    /// and objects inside them are not converted. A null input returns null, which callers then
    /// index directly.
    /// </summary>
    private static Dictionary<string, object> deserializeToDictionary(string jo)
    {
        if (jo == null)
        {
            return null;
        }
        // Values arrive as Newtonsoft types: integers as long, strings as string, booleans as
        // bool, nested objects as JObject and arrays as JArray. That is why callers convert with
        // ToString before int.Parse or bool.Parse.
        Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(jo);
        Dictionary<string, object> result = new Dictionary<string, object>();
        foreach (KeyValuePair<string, object> d in values)
        {
            if (d.Value != null)
            {
                // 如果内部还是对象的话，继续拆
                if (d.Value.GetType().FullName.Contains("Newtonsoft.Json.Linq.JObject"))
                {
                    // Detection is by type-name text. The JObject's ToString output is parsed
                    // again through this same method, so nesting depth has no fixed limit.
                    result.Add(d.Key, deserializeToDictionary(d.Value.ToString()));
                }
                else
                {
                    result.Add(d.Key, d.Value);
                }
            }
            else {
                // A JSON null becomes an empty string, so a key present with null still exists in
                // the result. For {"a":{"b":1},"c":null,"d":[2]}, a becomes a Dictionary holding b
                // = 1L, c becomes "", and d stays an array.
                result.Add(d.Key,"");
            }
        }

        return result;
    }
    /// <summary>
    /// Turns a JSON object into a JSON array of its values in enumeration order, dropping keys and
    /// null values: {"x":1,"y":null,"z":2} becomes [1,2]. The module-init sections use it to reach
    /// list shapes.
    /// </summary>
    private static string JsonToList(string json)
    {
        Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        List<object> list = new List<object>();
        foreach (KeyValuePair<string, object> d in values)
        {
            if (d.Value != null)
            {
                list.Add(d.Value);
            }
        }
        return JsonConvert.SerializeObject(list);
    }

    /// <summary>
    /// Loading flag and elapsed seconds for the cloud config GET, managed the same way as the
    /// module-init pair.
    /// </summary>
    bool cloudConfigLoading;
    float cloudConfigSeconds;
    /// <summary>
    /// Adds each frame's deltaTime to the counters whose flags are set. Each counter is reset when
    /// its request starts, so it holds the seconds since that start, and it stops growing once a
    /// successful parse clears its flag.
    /// </summary>
    void Update()
    {
        if (moduleInitLoading)
        {
            moduleInitSeconds += Time.deltaTime;
        }
        if (cloudConfigLoading)
        {
            cloudConfigSeconds += Time.deltaTime;
        }
    }


}
