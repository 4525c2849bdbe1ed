/*
 * Fills a guide panel's text from GuideText.Text_11 and deactivates the panel's object when its
 * button is clicked.
 */
using UnityEngine.UI;
using UnityEngine;
public class Guide_8 : MonoBehaviour
{ 
    private Text txt;
    private Button button;
    private void Start()
    {
        txt = transform.Find("Bg/Text").GetComponent<Text>();
        button = GetComponent<Button>();
        txt.text = GuideText.Text_11;
        button.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
