/*
 * Shows one row of a ranking list. Awake caches the row's Text and Image children by hierarchy
 * path. Open copies one RankingUserData into the properties and styles the row by rank: the top
 * three get their own background and head frame, and the player's own row gets a different
 * background. An optional reward block moves the name and score up. OnEnable loads the Avatar
 * image using whatever Avatar holds at that moment, so a value set by Open appears only after a
 * later enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class LastRankItem : MonoBehaviour
{
    Text NameTxt;//昵称 
    Text ScoreTxt;//分数 

    Text RankIndexTxt;//排名计数
    Image RankIndexImg;//排名

    Text RewardTxt;//奖励 

    Image HeadIcon; //头像
    Image BgImg;//底板
    Image HeadImg;//头像底
    Text moneyTxt;//奖励金额
    public int RankIndex//排行 
    {
        set; get;
    }
    public string Name
    {
        set; get;
    }
    public string UserId
    {
        get; set;
    }
    public string Avatar
    {
        set; get;
    }
    public string Score
    {
        set; get;
    }
    private void Awake()
    {
        Find();
    }

    private void OnEnable()
    {
        StartCoroutine(UIToolsTip.Instance.GetImage(Avatar, HeadIcon));
    }

    /// <summary>
    /// Each path must exist under the row, because a missing child makes GetComponent run on null
    /// and throw. BgImg is the Image on the row itself, not on a child.
    /// </summary>
    private void Find()
    {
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


    public void Open(RankingUserData data, bool isShowReward = false, int reward = 0)
    {
        // Index is zero-based, so index 0 becomes rank 1, and every rank check below uses this
        // one-based value.
        RankIndex = data.Index + 1;
        Name = data.Name;
        UserId = data.UserId;
        Avatar = data.Avatar;
        Score = data.Score;

        NameTxt.text = Name;
        ScoreTxt.text = "分数:" + Score;
        RankIndexTxt.text = RankIndex.ToString();


        // Ranks 1 to 3 load Ranking_1 to Ranking_3, and SetNativeSize then resizes the row to
        // whichever sprite was chosen.
        if (RankIndex <= 3)//排行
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

        // Top-three rows clear the number text and let the frame show the place instead; all other
        // rows hide the frame object.
        if (RankIndex <= 3)
        {
            RankIndexTxt.text = "";
            HeadImg.sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Ranking/HeadImage_" + RankIndex);
        }
        else
        {
            HeadImg.gameObject.SetActive(false);
        }

        // MoneyTxt and RewardTxt/RedTxt share the RewardTxt parent, so both branches show or hide
        // the same block. While it is shown, the name and score sit higher to leave room for it.
        if (isShowReward)
        {
            moneyTxt.transform.parent.gameObject.SetActive(true);
            NameTxt.transform.localPosition = new Vector3(6, 24.4f, 0);
            ScoreTxt.transform.localPosition = new Vector3(183, 22.4f, 0);
            // reward is in hundredths, so 150 is shown as "1.5元".
            moneyTxt.text = (reward * 0.01f).ToString()+"元";
        }
        else
        {
            RewardTxt.transform.parent.gameObject.SetActive(false);
            NameTxt.transform.localPosition = new Vector3(6, 0, 0);
            ScoreTxt.transform.localPosition = new Vector3(183, 0, 0);
        }


    }
}
