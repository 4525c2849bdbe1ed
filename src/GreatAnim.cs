/*
 * Shows two combo overlays built from digit sprites: a multi-row number and a consecutive-clear
 * count. Each Show call sets the digits, pops the overlay in from zero scale if it is hidden, and
 * restarts a 1.5-second timer. Update shrinks the overlay when its timer runs out. Instance is set
 * in Awake but the child transforms are found in Start, so Show calls rely on Start having run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GreatAnim : MonoBehaviour
{
    public static GreatAnim Instance;

    private Transform multi_RowTra;
    private Transform continuousTra;

    private bool isFind;

    /// <summary>
    /// True from a Show call until its timer expires, and decides whether the next call pops the
    /// overlay in or only swaps the digits.
    /// </summary>
    private bool isShowMultiRow;
    private bool isShowContinuous;

    private Transform MultiRowNumPartent;
    private Transform ContinuousPartent;

    /// <summary>
    /// Display time for both overlays, and each Show call resets the matching countdown to it.
    /// </summary>
    private float showMultiRowNumTime = 1.5f;
    private float CurMultiTime;
    private bool StartMultiTime;

    private bool startContinuous;
    private float CurContinuousTime;

    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        Find();
    }

    private void Find()
    {
        if (isFind)
            return;
        isFind = true;
        multi_RowTra = transform.Find("multi_RowTra");
        continuousTra = transform.Find("continuousTra");
        MultiRowNumPartent = multi_RowTra.Find("MultiRowNumPartent");
        ContinuousPartent = continuousTra.Find("ContinuousPartent");
        multi_RowTra.gameObject.SetActive(false);
        continuousTra.gameObject.SetActive(false);
    }

    public void ShowMultiRow(int row)
    {
        string str = row.ToString();
        CurMultiTime = showMultiRowNumTime;
        // Both branches rebuild the digits in the same way. Only the hidden case first scales the
        // overlay from 0 to 1 over 0.5 seconds.
        if (isShowMultiRow)
        {
            // Children are collected before the new digits are added so that only the old ones are
            // destroyed. Destroy is deferred to the end of the frame.
            List<Transform> oldDigits = new List<Transform>();
            for(int i = 0; i < MultiRowNumPartent.childCount; i++)
            {
                oldDigits.Add(MultiRowNumPartent.GetChild(i));
            }
            Transform firstDigit = HNSingleton<ResourceLoader>.Instance.Load("UI/Num", MultiRowNumPartent).transform;
            firstDigit.gameObject.name = "Num_1";
            // Each digit character selects its sprite: for row 12 the digits use R_1 at x 33.6 and
            // R_2 at x 102.
            firstDigit.GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Combo/R_" + str[0]);
            firstDigit.localPosition = new Vector3(33.6f, 0, 0);
            // Only a two-character number gets a second digit.
            if(str.Length == 2)
            {
                Transform secondDigit = HNSingleton<ResourceLoader>.Instance.Load("UI/Num", MultiRowNumPartent).transform;
                secondDigit.gameObject.name = "Num_2";
                secondDigit.GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Combo/R_" + str[1]);
                secondDigit.localPosition = new Vector3(102f, 0, 0);
            }
            for(int i = 0; i < oldDigits.Count; i++)
            {
                Destroy(oldDigits[i].gameObject);
            }
        }else
        {
            multi_RowTra.localScale = Vector3.zero;
            multi_RowTra.gameObject.SetActive(true);
            multi_RowTra.DOScale(Vector3.one, 0.5f);

            List<Transform> oldDigits = new List<Transform>();
            for (int i = 0; i < MultiRowNumPartent.childCount; i++)
            {
                oldDigits.Add(MultiRowNumPartent.GetChild(i));
            }
            Transform firstDigit = HNSingleton<ResourceLoader>.Instance.Load("UI/Num", MultiRowNumPartent).transform;
            firstDigit.gameObject.name = "Num_1";
            firstDigit.GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Combo/R_" + str[0]);
            firstDigit.localPosition = new Vector3(33.6f, 0, 0);
            if (str.Length == 2)
            {
                Transform secondDigit = HNSingleton<ResourceLoader>.Instance.Load("UI/Num", MultiRowNumPartent).transform;
                secondDigit.gameObject.name = "Num_2";
                secondDigit.GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Combo/R_" + str[1]);
                secondDigit.localPosition = new Vector3(102f, 0, 0);
            }
            for (int i = 0; i < oldDigits.Count; i++)
            {
                Destroy(oldDigits[i].gameObject);
            }
        }
        // Restarting the timer here keeps the overlay up until 1.5 seconds after the last call.
        StartMultiTime = true;
        
        isShowMultiRow = true;
    }
    public void ShowContinuous(int count)
    {
        string str = count.ToString();
        CurContinuousTime = showMultiRowNumTime;
        // Existing digit objects are reused, and the number of children is matched to the number
        // of digits.
        if(ContinuousPartent.childCount > str.Length)
        {
            for (int i = 0; i < str.Length; i++)
            {
                ContinuousPartent.GetChild(i).GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Combo/B_" + str[i]);
            }
            // Extras are removed from the end with DestroyImmediate, so childCount is already
            // correct for the next call.
            for (int i = ContinuousPartent.childCount - 1; i >= str.Length; i--)
            {
                DestroyImmediate(ContinuousPartent.GetChild(i).gameObject);
            }
        }else if(ContinuousPartent.childCount < str.Length)
        {
            for (int i = 0; i < ContinuousPartent.childCount; i++)
            {
                ContinuousPartent.GetChild(i).GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Combo/B_" + str[i]);
            }
            // Going from 9 to 10, the one existing child gets B_1 and a new child named Num_1 gets
            // B_0.
            for (int i = ContinuousPartent.childCount; i < str.Length; i++)
            {
                Transform digit = HNSingleton<ResourceLoader>.Instance.Load("UI/Num", ContinuousPartent).transform;
                digit.gameObject.name = "Num_"+ (str.Length - i);
                digit.GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Combo/B_" + str[i]);
            }
        }else
        {
            for (int i = 0; i < str.Length; i++)
            {
                ContinuousPartent.GetChild(i).GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Combo/B_" + str[i]);
            }
        }

        // A hidden overlay grows in over 0.5 seconds before the digits pulse. A visible one only
        // pulses the digits to 1.5 times size for 0.2 seconds and back over 0.1 seconds.
        if (!isShowContinuous)
        {
            continuousTra.localScale = Vector3.zero;
            continuousTra.gameObject.SetActive(true);

            continuousTra.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                ContinuousPartent.DOScale(new Vector3(1.5f, 1.5f, 1), 0.2f).OnComplete(() =>
                {
                    ContinuousPartent.DOScale(new Vector3(1, 1, 1), 0.1f);
                });
            });
        }else
        {
            ContinuousPartent.DOScale(new Vector3(1.5f, 1.5f, 1), 0.2f).OnComplete(() =>
            {
                ContinuousPartent.DOScale(new Vector3(1, 1, 1), 0.1f);
            });
        }
        isShowContinuous = true;
        startContinuous = true;
    }

    private void Update()
    {
        if (StartMultiTime)
        {
            CurMultiTime -= Time.deltaTime;
            if(CurMultiTime <= 0)
            {
                StartMultiTime = false;
                // The showing flag clears as the 0.3-second shrink starts, so a number shown during
                // it pops in again; the shrink then hides the overlay only if none was.
                isShowMultiRow = false;
                multi_RowTra.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
                {
                    multi_RowTra.gameObject.SetActive(isShowMultiRow);
                });
            }
        }
        // Mirrors the multi-row countdown. The flag is cleared before the shrink, so a count shown
        // during it keeps the overlay active.
        if (startContinuous)
        {
            CurContinuousTime -= Time.deltaTime;
            if(CurContinuousTime <= 0)
            {
                startContinuous = false;
                isShowContinuous = false;
                continuousTra.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
                {
                    continuousTra.gameObject.SetActive(isShowContinuous);
                });
            }
        }
    }
}
