/*
 * Displays one leaderboard row. It caches its child widgets, then fills in name, score, rank,
 * background, head frame, reward and avatar. The data comes either from a RankingUserData passed
 * to Open or from properties a parent sets before calling UpdateUI. Ranks 1 to 3 replace the rank
 * number with rank-specific art. Lower rows get a highlight background when the row's user is the
 * current player. The reward line is shown or hidden, and the name moves vertically to make room
 * for it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingItem : MonoBehaviour
{
    #region 组件
    /// <summary>
    /// 昵称
    /// </summary>
    Text NameTxt;
    /// <summary>
    /// 积分
    /// </summary>
    Text ScoreTxt;
    /// <summary>
    /// 排名
    /// </summary>
    Text RankIndexTxt;
    /// <summary>
    /// 排名图片
    /// </summary>
    Image RankIndexImg;
    /// <summary>
    /// 红包文本
    /// </summary>
    Text RewardTxt;
    /// <summary>
    /// 头像
    /// </summary>
    Image HeadIcon;
    /// <summary>
    /// 背景
    /// </summary>
    Image BgImg;
    /// <summary>
    /// 头像底框
    /// </summary>
    Image HeadImg;
    /// <summary>
    /// 金额文本
    /// </summary>
    Text moneyTxt;
    #endregion

    /// <summary>
    /// 排名
    /// </summary>
    public int RankIndex { get; set; }
    /// <summary>
    /// 名字
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// 用户ID
    /// </summary>
    public string UserId { get; set; }
    /// <summary>
    /// 头像
    /// </summary>
    public string Avatar { get; set; }
    /// <summary>
    /// 分数
    /// </summary>
    public string Score { get; set; }

    private void Awake()
    {
        Find();
    }
    /// <summary>
    /// 查找用户属性
    /// </summary>
    private void Find()
    {
        // ScoreTxt is bound to the PointTxt child. RewardTxt and moneyTxt share the RewardTxt
        // parent object, which both reward branches toggle.
        NameTxt = transform.Find("NameTxt").GetComponent<Text>();
        ScoreTxt = transform.Find("PointTxt").GetComponent<Text>();
        RankIndexTxt = transform.Find("RankTxt").GetComponent<Text>();
        RewardTxt = transform.Find("RewardTxt/RedTxt").GetComponent<Text>();
        RankIndexImg = transform.Find("RankImg").GetComponent<Image>();
        HeadIcon = transform.Find("HeadMask/HeadIcon").GetComponent<Image>();
        BgImg = GetComponent<Image>();
        HeadImg = transform.Find("HeadImg").GetComponent<Image>();
        moneyTxt = transform.Find("RewardTxt/MoneyTxt").GetComponent<Text>();
    }
    /// <summary>
    /// 打开排行榜
    /// </summary>
    public void Open(RankingUserData data, bool isShowReward = false, int reward = 0)
    {
        // Open repeats Find, so the widgets are resolved whether or not Awake has already run.
        Find();
        // Index is zero-based in the data, so Index 0 shows as rank 1.
        RankIndex = data.Index + 1;
        Name = data.Name;
        UserId = data.UserId;
        Avatar = data.Avatar;
        Score = data.Score;

        NameTxt.text = Name;
        ScoreTxt.text = "分数:" + Score;
        RankIndexTxt.text = RankIndex.ToString();
        // Ranks 1 to 3 load Ranking_1 to Ranking_3. Lower ranks use Yellow for the current
        // player's row and White for others. Each background is resized to its sprite's native
        // size.
        if (RankIndex <= 3)
        {
            BgImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Ranking_" + RankIndex);
            BgImg.SetNativeSize();
        }
        else
        {
            if (UserId == HNSingleton<PersonalInfo>.Instance.UserID)
            {
                BgImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Yellow");

            }
            else
            {
                BgImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/White");

            }
            BgImg.SetNativeSize();
        }
        if (RankIndex <= 3)
        {
            RankIndexTxt.text = "";
            HeadImg.gameObject.SetActive(true);
            HeadImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite($"Texture/Ranking/HeadImage_{RankIndex}");
        }
        else
        {
            HeadImg.gameObject.SetActive(false);

        }
        // A zero reward hides the reward line even when isShowReward is true.
        if (reward == 0)
        {
            isShowReward = false;
        }
        if (isShowReward)
        {
            moneyTxt.transform.parent.gameObject.SetActive(true);
            NameTxt.transform.localPosition = new Vector3(6f, 24.4f, 0);
            ScoreTxt.transform.localPosition = new Vector3(183f, 22.4f, 0);
            // reward is counted in hundredths; for example, 150 displays as 1.5元.
            moneyTxt.text = (reward * 0.01f).ToString() + "元";
        }
        else
        {
            RewardTxt.transform.parent.gameObject.SetActive(false);
            NameTxt.transform.localPosition = new Vector3(6f, 0, 0);
            ScoreTxt.transform.localPosition = new Vector3(183f, 0, 0);
        }
        // The avatar is fetched in a coroutine and applied to HeadIcon later, after Open has
        // returned.
        StartCoroutine(UIToolsTip.Instance.GetImage(Avatar, HeadIcon));
    }
    /// <summary>
    /// 刷新排行榜
    /// </summary>
    public void UpdateUI()
    {
        // Uses the properties already set on the row instead of a data object. Unlike Open, it
        // does not resize the background.
        NameTxt.text = Name;
        ScoreTxt.text = "分数:" + Score;
        RankIndexTxt.text = RankIndex.ToString();
        if (RankIndex <= 3)
        {
            BgImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Ranking_" + RankIndex);
        }
        else
        {
            if (UserId == HNSingleton<PersonalInfo>.Instance.UserID)
            {
                BgImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/Yellow");

            }
            else
            {
                BgImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/White");

            }
        }
        if (RankIndex <= 3)
        {
            RankIndexTxt.text = "";
            HeadImg.gameObject.SetActive(true);
            HeadImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite($"Texture/Ranking/HeadImage_{RankIndex}");
        }
        else
        {
            HeadImg.gameObject.SetActive(false);

        }
        // Reward visibility follows the rank. Ranks up to RankReward.Count show
        // RankReward[RankIndex - 1]. With three rewards, rank 2 shows RankReward[1], while rank 4
        // hides the line and moves the name.
        if (RankIndex>HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward.Count)
        {
            RewardTxt.transform.parent.gameObject.SetActive(false);
            NameTxt.transform.localPosition = new Vector3(41, 0, 0);
        }
        else
        {
            RewardTxt.transform.parent.gameObject.SetActive(true);
            NameTxt.transform.localPosition = new Vector3(55.9f,33.4f,0);
            RewardTxt.text = HNSingleton<PersonalInfo>.Instance.gameConfig.RankReward[RankIndex - 1].ToString();
        }
        StartCoroutine(UIToolsTip.Instance.GetImage(Avatar, HeadIcon));
    }
}
