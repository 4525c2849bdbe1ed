/*
 * On start, hands the scene's Canvas and the RectTransforms of game and game1 to
 * GuideController.Guide with GuideType.Rect.
 */
using UnityEngine;

public class test : MonoBehaviour
{
    private GuideController guideController;
    private Canvas canvas;
    public GameObject game, game1;
    // Start is called before the first frame update
    void Start()
    {
        // A Canvas object and a GuideController on this object must exist before Start runs.
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        guideController = transform.GetComponent<GuideController>();
        guideController.Guide(canvas, game.GetComponent<RectTransform>(),game1.GetComponent<RectTransform>(), GuideType.Rect);
    }
}
