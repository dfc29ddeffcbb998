/*
 * Fills one kill log row with a message and the score as plain text; LocalKillLog calls Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalKillLogEntry : MonoBehaviour
{
    public Text     refMessage;
    public Text     refScore;

    private RectTransform m_msgRect;

    public void Setup(string str, int score)
    {
        refMessage.text = str;
        refScore.text = score.ToString();
    }
}
