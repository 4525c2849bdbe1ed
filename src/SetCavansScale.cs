/*
 * Sets the sibling CanvasScaler to match width or height once at startup, based on the screen's
 * aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetCavansScale : MonoBehaviour
{
    private void Awake()
    {
        // Screens at least 16:9 tall, such as 1080x2400 (2.22), match width (0); wider screens
        // match height (1).
        if ((float)Screen.height / Screen.width >= 16f / 9f)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }
        else
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

}
