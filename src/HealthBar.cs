/*
 * Mirrors the spectated character's health each frame as a fill fraction and a rounded number.
 * When AutoHide is set, it hides itself through a CanvasGroup if nobody alive is spectated.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour {

    public Image mHealthBar;
    public Text mHealthValue;
    public FadeTo mHealAnimation;
    public bool AutoHide = true;
    private float m_lastHP;
    private CanvasGroup mCanvasGroup;

    private void Awake()
    {
        // The CanvasGroup is fetched only with AutoHide on, so Update touches it only under that
        // flag.
        if(AutoHide)
        {
            mCanvasGroup = GetComponent<CanvasGroup>();
        }
    }

    void Start ()
    {
        
    }
	
	void Update ()
    {
        if (GAME.instance.SpectatedCharacter == null || GAME.instance.SpectatedCharacter.MyHp <= 0f)
        {
            if(AutoHide)
            {
                mCanvasGroup.alpha = 0f;
            }
            return;
        }
        else
        {
            if (AutoHide) mCanvasGroup.alpha = 1f;
        }

        mHealthBar.fillAmount = GAME.instance.SpectatedCharacter.MyHp / GAME.instance.SpectatedCharacter.MaxHP;
        mHealthValue.text = GAME.instance.SpectatedCharacter.MyHp.ToString("N0");

        // A rise in health since the last frame enables the heal animation; a drop only updates
        // the stored value.
        if(m_lastHP != GAME.instance.SpectatedCharacter.MyHp)
        {
            if(GAME.instance.SpectatedCharacter.MyHp > m_lastHP)
            {
                mHealAnimation.enabled = true;
            }
            m_lastHP = GAME.instance.SpectatedCharacter.MyHp;
        }
    
    }
}
