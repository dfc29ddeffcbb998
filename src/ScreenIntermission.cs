/*
 * Full-screen message overlay. In Awake, the first instance becomes the singleton, caches its
 * child Text and hides itself, while later copies skip this setup. Show sets the text and
 * activates the overlay, and Hide deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenIntermission : MonoBehaviour
{
    public static ScreenIntermission instance;
    private Text m_text;
    
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            return;
        }

        m_text = GetComponentInChildren<Text>();
        Hide();
    }
    
    void Update()
    {
        
    }
    
    public void Show(string str)
    {
        m_text.text = str;
        gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        if(gameObject)
        {
            gameObject.SetActive(false);
        }
    }
}
