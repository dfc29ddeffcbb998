using UnityEngine;
using UnityEngine.UI;

// Timed banner (objective, victory, failure). An empty text keeps the banner's own wording.
public class BannerOverlay : MonoBehaviour
{
    public Text mText;

    public void Setup(string text, float lifetime)
    {
        if (!string.IsNullOrEmpty(text)) mText.text = text;
        Debug.Log("Banner: " + mText.text);
        Destroy(gameObject, lifetime);
    }
}
