/*
 * Shows the leaderboard panel as a lazily created singleton. On Open it syncs a pooled list of
 * RankingItem rows to the current ranking data, fills those rows, and then fills the player's own
 * summary row and reward button. Ranking data, reward config and the claimed flag all come from
 * the PersonalInfo singleton. The call order in Open matters: rows are created or trimmed before
 * UpdateRanking indexes them by position. Claiming a reward marks it as claimed, saves the rank
 * data to the server and opens a red-envelope panel.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RankingPanel : MonoBehaviour
{
    private static RankingPanel instance;
    public static RankingPanel Instance
    {
        get
        {
            //如果没有就自动生成一个 挂载 初始化  

            if (instance == null)
            {
                // The first access loads the prefab under the UI canvas, zeroes its offsets so it
                // stretches to the parent, and attaches this component. The panel is then hidden
                // and sent to the back until Open brings it to the front.
                GameObject go = HNSingleton<ResourceLoader>.Instance.Load("UI/RankingPanel", GameController.instance?.UICanvas.transform);
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = go.AddComponent<RankingPanel>();
                go.gameObject.SetActive(false);
                go.transform.SetAsFirstSibling();
            }
            return instance;
        }
    }
    #region 组件
    /// <summary>
    /// 打开排行榜控件
    /// </summary>
    private Transform partentTra;

    /// <summary>
    /// 排行榜列表
    /// </summary>
    private List<RankingItem> rankingItems;
    /// <summary>
    /// 加载判断
    /// </summary>
    private bool isLoad = false;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Button CloseBtn;
    /// <summary>
    /// 领取排名按钮
    /// </summary>
    private Button RewardBtn;


    /// <summary>
    /// 排名文本
    /// </summary>
    private Text RankTxt;
    /// <summary>
    /// 名称文本
    /// </summary>
    private Text NameTxt;
    /// <summary>
    /// 分数文本
    /// </summary>
    private Text PointTxt;
    /// <summary>
    /// 红包文本
    /// </summary>
    private Text RedTxt;
    /// <summary>
    /// 排名背景
    /// </summary>
    private Image RankImg;
    /// <summary>
    /// 头像
    /// </summary>
    private Image HeadIcon;
    /// <summary>
    /// 头像框
    /// </summary>
    private Image HeadImg;
    #endregion
    #region 属性

    #endregion
    #region 方法
    #region 初始设置

    private void Awake()
    {
        Find();
    }
    private void Find()
    {
        if (isLoad)
        {
            return;
        }
        // The flag is set before the lookups, so the close and reward listeners are added only
        // once.
        isLoad = true;
        partentTra = transform.Find("Bg/Center/Viewport/Content");
        CloseBtn = transform.Find("Bg/CloseBtn").GetComponent<Button>();
        // Closing marks the main panel as current again before hiding this one.
        CloseBtn.onClick.AddListener(() => { HNSingleton<PersonalInfo>.Instance.IsMainPanel=true; gameObject.SetActive(false); });

        RankTxt = transform.Find("Bg/MyRankingItem/RankTxt").GetComponent<Text>();
        NameTxt = transform.Find("Bg/MyRankingItem/NameTxt").GetComponent<Text>();
        PointTxt = transform.Find("Bg/MyRankingItem/PointTxt").GetComponent<Text>();
        // RedTxt sits two levels below the reward group. UpdatePlayerUI shows or hides that group
        // through RedTxt's grandparent.
        RedTxt = transform.Find("Bg/MyRankingItem/RewardTxt/RedIcon/RedTxt").GetComponent<Text>();
        RankImg = transform.Find("Bg/MyRankingItem/RankImg").GetComponent<Image>();
        HeadIcon = transform.Find("Bg/MyRankingItem/HeadMask/HeadIcon").GetComponent<Image>();

        RewardBtn = transform.Find("Bg/RewardBtn").GetComponent<Button>();
        RewardBtn.onClick.AddListener(OnClickRewardBtn);

        HeadImg = transform.Find("Bg/MyRankingItem/HeadImg").GetComponent<Image>();

    }
    #endregion

    #region 功能方法
    private void OnClickRewardBtn()
    {
        List<int> RewardList = HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward;
        RankingUserData user = HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankUser;
        // Index is zero-based, and -1 means unranked. A rank past the reward list, such as Index 5
        // with five rewards, is refused with a dialog.
        if (user.Index == -1 || user.Index + 1 > RewardList.Count)
        {
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "无法领取奖励，未达到奖励名次", null, "");
            return;
        }
        // The claimed flag and the claim day are set and saved, and the button is disabled, before
        // the envelope opens. The envelope offers RewardList[Index] and twice that amount.
        HNSingleton<PersonalInfo>.Instance.rankDatas.RankingReward = true;
        HNSingleton<PersonalInfo>.Instance.rankDatas.rewardTime = TimeManager.GetNowTimeDayInt();
        ClientNET.Instance.RequestSaveGameData(GameModular.Rank.ToString(), JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.rankDatas));
        RewardBtn.interactable = false;
        BuriedPointCtl.SendTackEvent("Ranking_Get", new Dictionary<string, object>());
        ReceiveRedEnvelopePanel.Instance.SetInfo("排行红包", RewardList[user.Index], RewardList[user.Index] * 2);
        // Sends the serialized rankDatas to the server again after the envelope panel is set up.
        ClientNET.Instance.RequestSaveGameData(GameModular.Rank.ToString(), JsonConvert.SerializeObject(HNSingleton<PersonalInfo>.Instance.rankDatas));
    }
    /// <summary>
    /// 打开排行榜
    /// </summary>
    public void Open()
    {
        BuriedPointCtl.SendTackEvent("Ranking_view", new Dictionary<string, object>());

        HNSingleton<PersonalInfo>.Instance.IsMainPanel = false;
        // Moving the panel to the last sibling draws it above its siblings. The rows are built
        // before the data fills them.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        LoadRankItem();
        UpdateRanking();
        UpdatePlayerUI();

    }

    /// <summary>
    /// 加载排行榜条目
    /// </summary>
    private void LoadRankItem()
    {
        // childCount is read before any change and taken as the number of rows already built,
        // which assumes the content's children line up with rankingItems.
        int childCount = partentTra.childCount;
        if (rankingItems == null)
        {
            rankingItems = new List<RankingItem>();
        }
        if (HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList.Count == 0)
        {
            //加载失败
            UIToolsTip.Instance.OpenDialog(DialogType.AutoClose, "暂无排行榜数据", null, "");
            // With no ranking data, every existing row is destroyed and the list is cleared. Unity
            // performs Destroy at the end of the frame.
            for (int i = 0; i < partentTra.childCount; i++)
            {
                Destroy(partentTra.GetChild(i).gameObject);
            }
            rankingItems.Clear();
            return;
        }

        // Sorting by Index makes position i hold the i-th ranked user, which UpdateRanking relies
        // on.
        HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList.Sort((x, y) => x.Index.CompareTo(y.Index));
        // Only the shortfall is created. With 5 rows and 8 entries, rows Rank_6 to Rank_8 are
        // added, each with RankIndex i + 1.
        for (int i = childCount; i < HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList.Count; i++)
        {
            Transform tra = HNSingleton<ResourceLoader>.Instance.Load("UI/RankingItem", partentTra).transform;
            RankingItem rankingItem = tra.gameObject.AddComponent<RankingItem>();
            rankingItem.RankIndex = i + 1;
            tra.name = "Rank_" + rankingItem.RankIndex;
            rankingItems.Add(rankingItem);
        }
        // Surplus rows are removed from the end. With 10 rows and 8 entries, indices 9 and 8 are
        // destroyed.
        for (int i = rankingItems.Count - 1; i >= HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList.Count; i--)
        {
            Destroy(rankingItems[i].gameObject);
            rankingItems.RemoveAt(i);
        }
    }
    /// <summary>
    /// 更新童话榜
    /// </summary>
    private void UpdateRanking()
    {
        // Copies entry i into row i. RankIndex keeps the value set when the row was built, and
        // that matches i + 1 because of the sort.
        for (int i = 0; i < rankingItems.Count; i++)
        {
            rankingItems[i].Score = HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList[i].Score;
            rankingItems[i].Name = HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList[i].Name;
            rankingItems[i].UserId = HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList[i].UserId;
            rankingItems[i].Avatar = HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankList[i].Avatar;
            rankingItems[i].UpdateUI();
        }
    }
    /// <summary>
    /// 更新玩家UI
    /// </summary>
    private void UpdatePlayerUI()
    {
        RankingUserData user = HNSingleton<PersonalInfo>.Instance.curRankingDatas.RankUser;
        // Without a ranking user, the summary row keeps whatever it last showed.
        if (user == null)
        {
            return;
        }
        // Unranked players show text and the Ranking_4 art. Indexes 0 to 2 show rank art and a
        // head frame. Other indexes show the one-based rank number.
        if (user.Index == -1)
        {
            RankTxt.text = "无排名";
            RankImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Ranking_4");
        }
        else if (user.Index <= 2)
        {
            RankTxt.text = "";
            RankImg.gameObject.SetActive(true);
            RankImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Ranking_" + (user.Index + 1));
            if (user.Index < HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward.Count && user.Index != -1)
            {
                RedTxt.text = HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward[user.Index].ToString();
            }
            //读取头像框
            HeadImg.gameObject.SetActive(true);
            HeadImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite($"Texture/Ranking/HeadImage_{user.Index + 1}");
        }
        else
        {
            RankTxt.text = (user.Index + 1).ToString();
            RankImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Ranking_4");
            HeadImg.gameObject.SetActive(false);
        }
        // A blank icon (no sprite yet) loads the avatar as the default "eluos3" does.
        if (HeadIcon.sprite == null || HeadIcon.sprite.name == "eluos3")
        {
            StartCoroutine(UIToolsTip.Instance.GetImage(user.Avatar, HeadIcon));
        }
        PointTxt.text = user.Score.ToString();
        NameTxt.text = user.Name;
        List<int> RewardList = HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward;
        // Inside the reward ranks, the button follows the claimed flag, and the reward group is
        // shown with the name raised.
        if (RewardList != null)
        {
            if (user.Index!=-1&&user.Index < RewardList.Count)
            {
                if (!HNSingleton<PersonalInfo>.Instance.rankDatas.RankingReward)
                {
                    RewardBtn.interactable = true;
                }
                else
                {
                    RewardBtn.interactable = false;
                }
                //判断是否领取
                RedTxt.text = HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward[user.Index].ToString();
                RedTxt.transform.parent.parent.gameObject.SetActive(true);
                NameTxt.transform.localPosition = new Vector3(55.9f, 33.4f, 0);

            }
            else
            {
                // Outside the reward ranks, the group is hidden but the button stays enabled, so
                // pressing it leads to the refusal dialog in OnClickRewardBtn.
                RedTxt.transform.parent.parent.gameObject.SetActive(false);
                NameTxt.transform.localPosition = new Vector3(55.9f, 0, 0);
                //不能领取
                RewardBtn.interactable = true;
            }
        }
        // A claimed reward disables the button last, overriding every branch above it.
        if (HNSingleton<PersonalInfo>.Instance.rankDatas.RankingReward)
        {
            RewardBtn.interactable = false;
        }
    }
    #endregion
    #endregion

}
