using UnityEngine;

public class CaptureScreenshot : MonoBehaviour
{
    private int captureIndex;

    // Use this for initialization
    void Start()
    {
        // Restores the count saved under "captureIndex", or 0 if none has been saved.
        captureIndex = PlayerPrefs.GetInt("captureIndex", 0);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
