/*
 * Builds a guide panel whose text gives the combined revive count per round, taken from game
 * config constants, then shows the text and a finger pointer two seconds later.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
public class Guide_7 : MonoBehaviour
{
    private Text txt;
    private Button button;
    private void Start()
    {
        txt = transform.Find("Bg/Text").GetComponent<Text>();
        button = GetComponent<Button>();
        // Each count keeps its default when the constant list has no matching entry, e.g. with
        // neither entry the text shows 1 + 3 = 4.
        int reviveCount = 1;
        if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "ResurrectionNum") != null)
        {
            reviveCount = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "ResurrectionNum").value1;
        }
        int adReviveCount = 3;
        if (HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "ADResurrectionNum") != null)
        {
            adReviveCount = HNSingleton<PersonalInfo>.Instance.gameConfig.SystemConstantList.Find(d => d.constant == "ADResurrectionNum").value1;
        }
        // Text and finger stay hidden until the Show coroutine reveals them.
        txt.gameObject.SetActive(false);
        transform.Find("Finger").gameObject.SetActive(false);
        txt.text = string.Format("你瞧瞧你,输了吧,不过不要慌!我给了你一个<color=#ff0000>特权</color>,每一局都有<color=#ff0000>><size=35>{0}次复活</size></color>机会,一定要好好珍惜呢!", reviveCount+ adReviveCount);
        button.onClick.AddListener(() =>
        {
        });
        StartCoroutine(Show());
    }
    IEnumerator Show()
    {
        // The delay counts scaled time, so a zero time scale holds the reveal back.
        yield return new WaitForSeconds(2f);
        txt.gameObject.SetActive(true);
        transform.Find("Finger").gameObject.SetActive(true);
    }
}
