/*
 * Singleton banner that types a message one character at a time, playing mTypeSound and waiting
 * mDelay seconds per character. It hides itself when its lifetime runs out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UiObjectiveBanner : UiBase
{
    public static UiObjectiveBanner instance;
    public Text mMessage;
    public float mDelay = 0.125f;
    public AudioClip mTypeSound;

    private float m_lifetime;

    void Awake()
    {
        instance = this;

        hideMessage();
    }

    void Update()
    {
        // The lifetime is checked before it is decremented, so a time of zero hides the banner on
        // the next frame.
        if(m_lifetime <= 0f)
        {
            gameObject.SetActive(false);
        }
        m_lifetime -= Time.deltaTime;
    }

    public void hideMessage()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    public void showMessage(string str)
    {
        // An infinite lifetime keeps the banner up until hideMessage or another showMessage is
        // called.
        m_lifetime = float.PositiveInfinity;

        gameObject.SetActive(true);
        // Stopping earlier coroutines keeps a previous message from typing into the new one.
        StopAllCoroutines();
        StartCoroutine(populateText(str));
    }

    public void showMessage(string str, float time)
    {
        m_lifetime = time;

        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(populateText(str));
    }

    IEnumerator populateText(string str)
    {
        mMessage.text = string.Empty;

        foreach (char ch in str)
        {
            mMessage.text += ch;
            PlayAudio(mTypeSound);

            yield return new WaitForSeconds(mDelay);
        }
    }
}
