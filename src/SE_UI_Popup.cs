using UnityEngine;
using UnityEngine.UI;

// Message box that stays up until its close button calls Close.
public class SE_UI_Popup : MonoBehaviour
{
    public Text mTitle;
    public Text mDescription;

    public void Show(string title, string desc)
    {
        mTitle.text = title;
        mDescription.text = desc;
        Debug.Log("Popup: " + title + " - " + desc.Replace("\n", " "));
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
