/*
 * Drives the on-screen crosshair each frame. It tints the reticle and the target label red while a
 * living character is held in CrosshairTarget, and white otherwise. It hides the reticle when the
 * spectated character has no weapon, and shows the reloading display in its place during a reload.
 * HudManager assigns CrosshairTarget and calls Show, Hide and ShowHitMarker, and the hit marker is
 * cleared whenever the spectated character is dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crosshair : MonoBehaviour
{
    public Character CrosshairTarget;
    public Text TargetLabel;
    public Image CrosshairImage;
    public GameObject mReloadingDisplay;
    public GameObject HitMarker;
    public AudioClip HitMarkerSfx;

    private bool m_showReloading;
    private bool m_showCrosshair = true;
    
	void Start ()
    {
        
	}
	
	void Update ()
    {
        // Both flags are reset every frame so the weapon checks below decide them afresh; with no
        // spectated character the reticle stays on.
        m_showCrosshair = true;
        m_showReloading = false;

        if (GAME.instance.SpectatedCharacter && GAME.instance.SpectatedCharacter.MyHp <= 0f)
        {
            HitMarker.SetActive(false);
        }
        
        if (CrosshairTarget && CrosshairTarget.MyHp > 0f)
        {
            if(HudManager.instance.ShowCrosshairTargetName)
            {
                TargetLabel.text = CrosshairTarget.MyNickname;
            }

            SetColor(Color.red);
        }
        else
        {
            if (HudManager.instance.ShowCrosshairTargetName)
            {
                TargetLabel.text = string.Empty;
            }

            SetColor(Color.white);
        }

        if (GAME.instance.SpectatedCharacter)
        {
            Weapon wep = GAME.instance.SpectatedCharacter.GetCurrentWeapon();
            if (wep == null)
            {
                m_showCrosshair = false;
            }
            else if(wep.IsReloading())
            {
                m_showReloading = true;
                m_showCrosshair = false;
            }
        }

        CrosshairImage.enabled = m_showCrosshair;

        mReloadingDisplay.SetActive(m_showReloading);
    }

    public void SetColor(Color color)
    {
        TargetLabel.color = color;
        CrosshairImage.color = color;
    }

    public void ShowHitMarker()
    {
        // Turning the marker off before turning it on means a hit while it is still visible
        // toggles it again instead of leaving it unchanged.
        HitMarker.SetActive(false);
        HitMarker.SetActive(true);

        if (HitMarkerSfx)
        {
            AUDIO.instance.playUiAudio(HitMarkerSfx);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        HitMarker.SetActive(false);
    }
}
