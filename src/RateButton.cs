/*
 * Wires a button to open one of two store targets, chosen by isAmazon. The click sound and the
 * link both wait on InputManager.canInput.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateButton : MonoBehaviour {
    public Button btnRate;
    public bool isAmazon;
	// Use this for initialization
	void Start () {
        btnRate.onClick.AddListener(delegate ()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                AudioManager.instance.PlayButtonClickSound();
                if (isAmazon)
                    Application.OpenURL("");
                else
                    Application.OpenURL("");
            }
        });
	}
}
