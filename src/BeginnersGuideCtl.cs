using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first-login guide, on "Guide/BeginnersGuide" over the game canvas. Each step is a prefab
/// "Guide/Guide_N" with its sentence in "Bg/Text":
/// 0-2 on the menu (0 and 1 tap to go on, 2 points at the Start button; UIManager closes it),
/// 3-5 the guided round's three moves, 6 its praise (tap to go on), 7 the revive notice over the
/// settlement (Guide_7), 8 the lost round (Guide_8).
/// </summary>
public class BeginnersGuideCtl : MonoBehaviour
{
    private static BeginnersGuideCtl instance;

    public static BeginnersGuideCtl Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = HNSingleton<ResourceLoader>.Instance.Load("Guide/BeginnersGuide", GameController.instance.UICanvas.transform);
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                obj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                instance = obj.AddComponent<BeginnersGuideCtl>();
                obj.AddComponent<GuideController>();
            }
            return instance;
        }
    }

    private static readonly string[] Texts =
    {
        GuideText.Text_1, GuideText.Text_2, GuideText.Text_3, GuideText.Text_4, GuideText.Text_6, GuideText.Text_8, GuideText.Text_10
    };

    private Dictionary<int, GameObject> guides = new Dictionary<int, GameObject>();

    public GameObject ShowGuide(int step)
    {
        if (!guides.TryGetValue(step, out GameObject guide) || guide == null)
        {
            // Step 7 sits on the settlement panel and goes with it.
            Transform parent = step == 7 ? GameOverPanel_New.Instance.transform : transform;
            guide = HNSingleton<ResourceLoader>.Instance.Load("Guide/Guide_" + step, parent);
            guides[step] = guide;
            if (step == 7)
            {
                guide.AddComponent<Guide_7>();
            }
            else if (step == 8)
            {
                guide.AddComponent<Guide_8>();
            }
            else
            {
                SetText(step, Texts[step]);
                if (step == 0 || step == 1 || step == 6)
                {
                    guide.GetComponent<Button>().onClick.AddListener(() => OnTap(step));
                }
            }
        }
        guide.SetActive(true);
        guide.transform.SetAsLastSibling();
        transform.SetAsLastSibling();
        if (step == 2 && UIManager.Instance != null)
        {
            Point(UIManager.Instance.transform.Find("StartGameBtn").GetComponent<RectTransform>(), null);
        }
        return guide;
    }

    /// <summary>
    /// Closes the step, and any earlier one still shown, and drops the highlight.
    /// </summary>
    public void CloseGuide(int step)
    {
        foreach (int key in new List<int>(guides.Keys))
        {
            if (key <= step)
            {
                if (guides[key] != null)
                {
                    Destroy(guides[key]);
                }
                guides.Remove(key);
            }
        }
        GetComponent<GuideController>().Hide();
    }

    /// <summary>
    /// Closes every step still shown, if the guide was ever made.
    /// </summary>
    public static void End()
    {
        if (instance != null)
        {
            instance.CloseGuide(8);
        }
    }

    public void SetText(int step, string text)
    {
        guides[step].transform.Find("Bg/Text").GetComponent<Text>().text = text;
    }

    /// <summary>
    /// Highlights what the player should tap next.
    /// </summary>
    public void Point(RectTransform target, RectTransform target2)
    {
        GetComponent<GuideController>().Guide(GameController.instance.UICanvas.GetComponent<Canvas>(), target, target2, GuideType.Rect);
        // The sentence stays above the dimming.
        transform.SetAsLastSibling();
    }

    private void OnTap(int step)
    {
        CloseGuide(step);
        if (step == 6)
        {
            GamePlay_Dark.Instance.Finish();
        }
        else
        {
            ShowGuide(step + 1);
        }
    }
}
