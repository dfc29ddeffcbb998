/*
 * One scoreboard row. When bound to a Character it shows that player's nickname and kill count,
 * colouring the row green for the local player. Copy mirrors another row's visibility, text and
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerListEntry : MonoBehaviour
{
    public int      id;
    public Image    img;
    public Text     mNameText;
    public Text     mScoreText;
    public ToJOutline mOutline;
    public Character mPlayer;

    private Color   m_defaultColor;

    void Start()
    {
        img = GetComponent<Image>();
        m_defaultColor = img.color;
        mOutline = GetComponent<ToJOutline>();
        // Rows start hidden; PlayerListReal or Copy activates them when a player fills the slot.
        gameObject.SetActive(false);
    }

    public void Copy(PlayerListEntry entry)
    {
        gameObject.SetActive(entry.gameObject.activeSelf);

        // A hidden source row is mirrored as hidden, and no text is copied.
        if (!gameObject.activeSelf) return;

        mNameText.text = entry.mPlayer.MyNickname;
        mScoreText.text = entry.mPlayer.mKills.ToString();
        img.color = entry.img.color;
    }

    void Update()
    {
        if (mPlayer == null) return;

        mNameText.text = mPlayer.MyNickname;
        mScoreText.text = mPlayer.mKills.ToString();

        if (mPlayer.photonView == PlayerController.instance.photonView)
        {
            img.color = Color.green;
        }
        else
        {
            img.color = m_defaultColor;
        }
    }
}
