/*
 * Coroutine that writes the count with an "x" prefix and rolls the score label from its last value
 * toward the final score. It moves at most 1000 points per second and plays a coin sound every
 * frame until the score arrives.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EndOverlayListEntry : MonoBehaviour
{
    public Text     mCountLabel;
    public Text     mScoreLabel;
    public AudioClip sfxCoin;

    private float   m_scoreCounter;

    public IEnumerator Animate(float count, int score)
    {
        if(mCountLabel)
        {
            mCountLabel.text = "x" + count;
        }

        if(mScoreLabel)
        {
            while(m_scoreCounter != score)
            {
                m_scoreCounter = Mathf.MoveTowards(m_scoreCounter, score, Time.deltaTime * 1000f);
                mScoreLabel.text = m_scoreCounter.ToString("N0");
                AUDIO.instance.playUiAudio(sfxCoin);
                yield return null;
            }
        }
    }
}
