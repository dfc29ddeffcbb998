/*
 * Countdown display that formats mSeconds as minutes and seconds every frame; for example, 125.7
 * gives "02:05". Show with an empty string keeps the previous label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCountdown : MonoBehaviour
{
    public double   mSeconds;
    public Text     mLabel;
    public Text     mCountdown;

	void Update () {

        mCountdown.text = string.Format("{0:00}:{1:00}", System.Math.Floor(mSeconds / 60), System.Math.Floor(mSeconds % 60));
	}

    public void Show()
    {
        Show(string.Empty);
    }

    public void Show(string str)
    {
        if(str != string.Empty)
        {
            mLabel.text = str;
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
