using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System;
using LitJson;
using Newtonsoft.Json.Linq;

/// <summary>
/// GetClientGameData builds a new instance when the Singin module is absent. SignInList is then
/// null, not empty.
/// </summary>
[System.Serializable]
public class SingInData
{
    /// <summary>
    /// 签到
    /// </summary>
    public List<int> SignInList;
}

/// <summary>
/// GetClientGameData creates an empty instance when the CDPack module is absent, so both counts are
/// 0.
/// </summary>
[System.Serializable]
public class CDPackData
{
    /// <summary>
    /// CD红包时间
    /// </summary>
    public int CDPackTime;
    /// <summary>
    /// 红包数量
    /// </summary>
    public int RedPackCount;
}
[System.Serializable]
public class RankData
{
    /// <summary>
    /// 排行奖励
    /// </summary>
    public bool RankingReward;
    /// <summary>
    /// 排行时间
    /// </summary>
    public int rewardTime;
}
/// <summary>
/// Holds the same four values as the CurHealth, lastHealthUpdate, LastQuitTime and HealthADCeiling
/// fields on PersonalInfo.
/// </summary>
[System.Serializable]
public class HealthADData
{
    /// <summary>
    /// 真力值
    /// </summary>
    public int CurHealth;
    /// <summary>
    /// CD时间记录
    /// </summary>
    public int lastHealthUpdate;
    /// <summary>
    /// 记录退出游戏时长
    /// </summary>
    public int LastQuitTime;
    /// <summary>
    /// 真力值上限
    /// </summary>
    public int HealthADCeiling;
}

/// <summary>
/// If the saved JSON omits PlayerLoginDayCount, the initializer value 1 stays, but
/// DailyNewPlayerDayTaskSaves stays null. Only the no-data path in GetClientGameData creates an
/// empty task list.
/// </summary>
[System.Serializable]
public class TaskData
{
    /// <summary>
    /// 任务记录下线时间 LastQuitTime 通过过 gameconfig SystemGamedayBeginTimeStamp 计算当日和哪些任务进度相关
    /// </summary>
    public int TaskTime;

    /// <summary>
    /// 任务进度  0. 新手任务 1已完成
    /// </summary>
    public int TaskSchedule;
    /// <summary>
    /// 任务列表  保持游戏内任务状态
    /// </summary>
    public List<List<DailyNewPlayerDayTaskSave>> DailyNewPlayerDayTaskSaves;
    /// <summary>
    /// 玩家天数计算 按SystemGamedayBeginTimeStamp 结算
    /// </summary>
    public int PlayerLoginDayCount = 1;
}
/// <summary>
/// Shared profile singleton. The parsers below overwrite fields in place. A missing int key resets
/// the field to 0, while a missing string key keeps its old value.
/// </summary>
public class PersonalInfo : HNSingleton<PersonalInfo>
{
    /// <summary>
    /// 保存游戏配置信息
    /// </summary>
    public GameConfigData gameConfig { get; set; }

    /*----游戏用户的基本属性----------*/
    /// <summary>
    /// 用户编号
    /// </summary>
    public string UserID = "";
    public string Unionid = "";
    /// <summary>
    /// 是否为新用户
    /// </summary>
    public bool IsNewUser = true;
    /// <summary>
    /// 用户名
    /// </summary>
    public string UserName = "";
    /// <summary>
    /// 第1次玩游戏的时间
    /// </summary>
    public int FirstLoginTime = 1609689600;
    /// <summary>
    /// 微信头像
    /// </summary>
    public string Avatar = "";
    /// <summary>
    /// 是否在主界面
    /// </summary>
    public bool IsMainPanel = true;
    /// <summary>
    /// 用于验证微信sessionToken的Token值
    /// </summary>
    public string Token = "";
    /// <summary>
    /// 游戏难度
    /// </summary>
    public int CurDiff = 0;
    /// <summary> 
    /// 当前用户等级 红包支付需要 先固定1
    /// </summary>
    public int Level = 1;

    /// <summary>
    /// 当前广告开关
    /// </summary>
    public bool rotateShow;
    public AdType adType;
    public RewardAdType rewardType;
    /// <summary>
    /// 当前用户拥有的幸运转盘抽奖次数
    /// </summary>
    public string LuckPrizeWheelCount = "";
    /// <summary>
    /// 是否在审核
    /// </summary>
    public bool IsExamine;
    /// <summary>
    /// 当前游戏开始位置下表
    /// </summary>
    public int LoadIndex = 0;
    /// <summary>
    /// 经验
    /// </summary>
    public string curExp = "";
    public string PlayerAddress = "";
    /// <summary>
    /// 当前用户拥有的大抽奖次数
    /// </summary>
    public string PrizeWheelCount = "";
    /// <summary>
    /// 当前专属红包金额
    /// </summary>
    public string RedPerGame = "";
    /// <summary>
    /// 获取真实的名字
    /// </summary>
    public string RealName = "";
    /// <summary>
    /// 获取手机号
    /// </summary>
    public string PhoneNum = "";
    /// <summary>
    /// 获取真实的地址
    /// </summary>
    public string Address = "";
    /// <summary>
    /// 背景音乐
    /// </summary>
    public bool MusicIsOn = true;
    /// <summary>
    /// 音效音量
    /// </summary>
    public bool SoundIsOn = true;
    /// <summary>
    /// 震动反馈
    /// </summary>
    public bool ShokIsOn = true;
    /// <summary>
    /// 看广告的次数
    /// </summary>
    public int ADCount = 0;
    /// <summary>
    /// 红包数量
    /// </summary>
    public int RedBagCount = 0;
    /// <summary>
    /// 跳转界面类型
    /// </summary>
    public PanelType CurPanelType;
    /// <summary>
    /// 该游戏玩家达到过的最高分数值
    /// </summary>
    public int MaxScore = 0;
    /// <summary>
    /// 上次退出时间  LastQuitTime （记录退出游戏时长）
    /// </summary>
    public int LastOfflineTime = 0;
    /// <summary>
    /// 道具 随机特效 数量
    /// </summary>
    public int RotatePropCount = 0;
    /// <summary>
    /// 道具 置换 数量
    /// </summary>
    public int RefreshPropCount = 0;
    /// <summary>
    /// 上次看广告时间
    /// </summary>
    public int LastPlayAD = 0;

    /// <summary>
    /// 是否是第一次进入游戏
    /// </summary>
    public bool IsFirstLogin;
    /// <summary>
    /// 获取当前真力值 CurHealth LastQuitTime
    /// </summary>
    public int CurHealth = 0; 
    /// <summary>
    /// 获取真力值回复CD时间戳  lastHealthUpdate
    /// </summary>
    public int lastHealthUpdate = 0; 
    /// <summary>
    /// 记录退出游戏时长  LastQuitTime
    /// </summary>
    public int LastQuitTime = 0; 
    /// <summary>
    /// 历史真力值峰值  HealthADCeiling
    /// </summary>
    public int HealthADCeiling = 0;
    /// <summary>
    /// 翻牌获取奖励记录 get_wheel_award  点击就增加一次  ->通过服务器记录
    /// </summary>
    public List<PrizeWheelSaveData> PrizeWheelSaveDatas;
    /// <summary>
    /// 翻牌获取奖励记录 get_online_award  按时间增加奖励 ->
    /// </summary>
    public List<OnlineReceiveData> OnlineReceiveList;
    /// <summary>
    /// 签到数据
    /// </summary>
    public SingInData singInDatas;
    /// <summary>
    /// CD红包数据
    /// </summary>
    public CDPackData cDPackDatas;
    /// <summary>
    /// 排行数据
    /// </summary>
    public RankData rankDatas;
    /// <summary>
    /// 任务数据
    /// </summary>
    public TaskData taskData;
    /// <summary>
    /// 版本数据
    /// </summary>
    public VersionData curVersionData;

    /// <summary>
    /// 提现进度数据
    /// </summary>
    public WithdrawRedListData WithdrawRedDatas;

    /// <summary>
    /// 新插屏广告
    /// </summary>
    public ExpressRewardAdData ExpressRewardAdDatas;

    /// <summary>
    /// 用户信息
    /// </summary>
    public PersonCenterUserInfo PersonCenterUserInfos;

    public WXOrdinaryPaymentData WXOrdinaryPaymentDatas;

    /// <summary>
    /// 排行数据
    /// </summary>
    public RankingData curRankingDatas;

    [HideInInspector] public Sprite QRCodeSpr;

    /// <summary>
    /// 累计登录
    /// </summary>
    public int ShowRewardTime = 0;
    /// <summary>
    /// Per-type show counters next to ShowRewardTime. This class only declares them.
    /// </summary>
    public int ShowIntersitialTime = 0;
    public int ShowFullAdTime = 0;
    public int ShowNativeTime = 0;
    public int ShowBannerTime =0 ;
    /// <summary>
    /// 当前播放次数
    /// </summary>
    public int ShowRewardCount = 0;
    public int ShowIntersitialCount = 0;
    public int ShowFullAdCount = 0;
    public int ShowNativeCount = 0;
    /// <summary>
    /// 每3次开1次广告 用广告的次数计算
    /// </summary>
    public int AdNum = 0;

    /// <summary>
    /// 排行数据
    /// </summary>
    public RankAllData rankAllData;

    /// <summary>
    /// 更新成绩返回数据
    /// </summary>
    public UpdateUserScoreData updateUserDatas;

    /// <summary>
    /// 新人福利回馈
    /// </summary>
    public List<RecruitData> RecruitDatas;

    /// <summary>
    /// 当前的aid id->json
    /// </summary>
    public List<AdvertIDData> curAdvertIdDatas;
    /// <summary>
    /// 历史排行数据
    /// </summary>
    public HistoryRankAllData historyRankAllDatas;
    /// <summary>
    /// 排行池系数
    /// </summary>
    public RankPoolAllData rankPoolAllDatas;

    //解析快速设置
    public void AddSystemConstant(List<SystemConstantData> datas) {
        // Every Add method creates gameConfig on first use, so they can be called in any order.
        // Each call replaces its list and does not merge.
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.SystemConstantList = datas;
    }
    public void AddSystemLevelData(List<SystemLevelData> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.SystemLevelList = datas;
    }
    public void AddPrizeWheelData(List<PrizeWheelData> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.PrizeWheelList = datas;
    }
    public void AddDailyNewPlayerTask(List<List<DailyNewPlayerDayTask>> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.DailyNewPlayerDayTaskList = datas;
    }
    /// <summary>
    /// 每日签到
    /// </summary>
    public void AddDaySignData(List<DaySignData> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.DaySignList = datas;
    }
    public void AddOnlineRedData(List<OnlineRedData> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.OnlineRedList = datas;
    }
    public void AddFamilyGetData(List<FamilyGetData> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.FamilyGetList = datas;
    }
    public void AddGamesDifficultData(List<List<int>> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.GamesDifficultList = datas;
    }
    /// <summary>
    /// 红包树领取
    /// </summary>
    /// <param name="datas"></param>
    public void AddGamesTreePackData(List<GamesTreePackData> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.GamesTreePackList = datas;
    }
    /// <summary>
    /// 难度点配置
    /// </summary>
    /// <param name="datas"></param>
    public void AddDifficultPointData(List<DifficultPointData> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.DifficultPoint = datas;
    }
    /// <summary>
    /// 排行奖励
    /// </summary>
    /// <param name="datas"></param>
    public void AddRankReward(List<int> datas) {
        if (gameConfig == null) gameConfig = new GameConfigData();
        gameConfig.RankReward = datas;
    }
    public void GetClientGameData(object obj) {
        // Round-trips obj through JSON text so the modules can be looked up by key whatever type
        // obj arrives as.
        JsonData json = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonData>(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
        string data = "";
        // Keys are GameModular member names, so renaming a member changes which key is read.
        GetJsonString(json, GameModular.Singin.ToString(), ref data);
        if (!string.IsNullOrEmpty(data)) {
            singInDatas = JsonConvert.DeserializeObject<SingInData>(data);
        } else {
            singInDatas = new SingInData();
        }
        // Reset before every lookup. GetJsonString leaves data unchanged on a missing key, so
        // without the reset a missing module would be parsed from the previous module's text.
        data = "";
        GetJsonString(json, GameModular.CDPack.ToString(), ref data);
        if (!string.IsNullOrEmpty(data)) {
            cDPackDatas = JsonConvert.DeserializeObject<CDPackData>(data);
        } else {
            cDPackDatas = new CDPackData();
        }
        data = "";
        GetJsonString(json, GameModular.Task.ToString(), ref data);
        if (!string.IsNullOrEmpty(data)) {
            taskData = JsonConvert.DeserializeObject<TaskData>(data);
        } else {
            // Fresh task state: an empty task list and day 1, so callers can index the list
            // without a null check.
            taskData = new TaskData();
            taskData.DailyNewPlayerDayTaskSaves = new List<List<DailyNewPlayerDayTaskSave>>();
            taskData.PlayerLoginDayCount = 1;
        }
        data = "";
        GetJsonString(json, GameModular.Rank.ToString(), ref data);
        // A save from an older client may hold the plain text "True" under Rank.
        if (data.StartsWith("{")) {
            rankDatas = JsonConvert.DeserializeObject<RankData>(data);
        } else {
            rankDatas = new RankData();
        }
        // A missing LoginTime key sets LastOfflineTime to 0.
        GetJsonInt(json, GameModular.LoginTime.ToString(), ref HNSingleton<PersonalInfo>.Instance.LastOfflineTime);
    }

    /// <summary>
    /// Missing Level, Red or RegisterTime keys drop those fields to 0, while a missing string key
    /// keeps the current value. Non-integer text in the int keys makes int.Parse throw.
    /// </summary>
    public void GetUserData(string  d) {
        JsonData json = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonData>(d);
        GetJsonString(json, "UserId", ref UserID);
        GetJsonInt(json, "Level", ref Level);
        GetJsonString(json, "Name", ref UserName);
        GetJsonString(json, "Avatar", ref Avatar);
        GetJsonInt(json, "Red", ref RedBagCount);
        GetJsonInt(json, "RegisterTime", ref FirstLoginTime);
        GetJsonString(json, "Unionid", ref Unionid);
    }

    public void GetGameVersion(string d) {
        Dictionary<string, object> parts = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(d);
        // Replaced before parsing; an empty or null part is left null and the other parts are still
        // read.
        curVersionData = new VersionData();
        foreach (var item in parts) {
            if (item.Key == "PushVersion") {
                if (string.IsNullOrEmpty(item.Value?.ToString())) {
                    curVersionData.PushVersion = null;
                    UnityEngine.Debug.Log("PushVersion的数据为空");
                    continue;
                }
                // Re-serialized so LitJson can walk the value as an array of objects.
                JsonData json = JsonMapper.ToObject(Newtonsoft.Json.JsonConvert.SerializeObject(item.Value));
                curVersionData.PushVersion = new List<PushVersionData>();
                foreach (JsonData entry in json) {
                    PushVersionData pushVersionData = new PushVersionData();
                    GetJsonString(entry, "Version", ref pushVersionData.Version);
                    GetJsonString(entry, "Platform", ref pushVersionData.Platform);
                    GetJsonInt(entry, "Pushing", ref pushVersionData.Pushing);
                    GetJsonInt(entry, "Method", ref pushVersionData.Method);
                    curVersionData.PushVersion.Add(pushVersionData);
                }
                // The installed version code is compared to each Version as an integer. For
                // example, with code 12 and entries "11" (Pushing 1) and "12" (Pushing 0),
                // IsExamine becomes true. When no entry matches, IsExamine keeps its previous
                // value.
                if(curVersionData.PushVersion.Find(x=>int.Parse(x.Version)== LanberelPlugins.Social.getAppVersionCode())!=null)
                    IsExamine = curVersionData.PushVersion.Find(x => int.Parse(x.Version) == LanberelPlugins.Social.getAppVersionCode()).Pushing == 0;
            }
            if (item.Key == "GameVersion") {
                if (string.IsNullOrEmpty(item.Value?.ToString())) {
                    curVersionData.GameVersion = null;
                    UnityEngine.Debug.Log("MiningVersion的数据为空");
                    continue; 
                }
                // LitJson maps keys onto fields by name, so GameVersionData field names must match
                // the JSON keys.
                curVersionData.GameVersion = JsonMapper.ToObject<GameVersionData>(Newtonsoft.Json.JsonConvert.SerializeObject(item.Value));
            }
        }
    }


    /// <summary>
    /// Leaves value unchanged when jsonData is null or the key is missing.
    /// </summary>
    private void GetJsonString(JsonData jsonData, string Key, ref string value) {
        if (jsonData != null && jsonData.Contains(Key)) {
            value = jsonData[Key].ToString();
        }
    }
    /// <summary>
    /// Unlike GetJsonString, a missing key writes 0, so the caller's default is lost. Non-integer
    /// text makes int.Parse throw.
    /// </summary>
    private void GetJsonInt(JsonData jsonData, string Key, ref int value) {
        if (jsonData != null && jsonData.Contains(Key)) {
            value = int.Parse(jsonData[Key].ToString());
        } else {
            value = 0;
        }
    }
}
