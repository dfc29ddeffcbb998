/*
 * Singleton hub for the in-game HUD. Each frame it shows the HUD only while play is running with a
 * living local player, and swaps crosshair and scope according to whether the spectated weapon is
 * sniping. Other code reaches it through instance to forward weapon fire, hit markers, the
 * crosshair target and hit indicators to the child Crosshair and HudScope found in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudManager : MonoBehaviour {

    public static HudManager instance;

    public bool ShowCrosshairTargetName;
    
    public Canvas HudCanvas;
    public GameObject uiHud;

    private HudScope m_scope;
    private Crosshair m_crosshair;
    private CanvasGroup m_hudCanvasGroup;
    private List<UiHudHitIndicator> m_activeIndicators = new List<UiHudHitIndicator>();

    void Start ()
    {
        instance = this;
        // The true argument lets these lookups find the scope and crosshair even while they are
        // inactive, which their Hide methods leave them.
        m_scope = GetComponentInChildren<HudScope>(true);
        m_crosshair = GetComponentInChildren<Crosshair>(true);
        m_hudCanvasGroup = HudCanvas.GetComponent<CanvasGroup>();
    }
	
	void Update ()
    {
        if(GAME.instance.CurrentState == GameState.Playing && PlayerController.instance != null)
        {
            if (PlayerController.instance.MyHp > 0f)
            {
                uiHud.SetActive(true);
            }
            else
            {
                uiHud.SetActive(false);
            }
            if (GAME.instance.SpectatedCharacter.GetCurrentWeapon().mIsSniping)
            {
                showScope();
            }
            else
            {
                hideScope();
            }

        }
        else
        {
            uiHud.SetActive(false);
            m_scope.Hide();
        }

        // An alpha of 0 in ProductionMode hides the whole HUD canvas whatever the game state.
        m_hudCanvasGroup.alpha = GAME.instance.ProductionMode ? 0 : 1;
	}

    public void OnWeaponFired()
    {
        m_scope.OnWeaponFired();
    }

    public void ShowCrosshair()
    {
        m_crosshair.Show();
    }

    public void HideCrosshair()
    {
        m_crosshair.Hide();
    }

    public void showScope()
    {
        HideCrosshair();
        m_scope.Show();
    }

    public void hideScope()
    {
        ShowCrosshair();
        m_scope.Hide();
    }

    public void showHitmarket()
    {
        if(PlayerController.instance.MyHp <= 0f)
        {
            return;
        }

        m_crosshair.ShowHitMarker();
    }

    public void setCrosshairTarget(Character target)
    {
        m_crosshair.CrosshairTarget = target;
        if (target)
        {
            // Stores the target's PhotonView viewID on the spectated character, or -1 when there
            // is no target.
            GAME.instance.SpectatedCharacter.MyCrosshairTargetID = target.GetComponent<PhotonView>().viewID;
        }
        else
        {
            GAME.instance.SpectatedCharacter.MyCrosshairTargetID = -1;
        }
    }

    public void RemoveHitIndicator(UiHudHitIndicator indicator)
    {
        m_activeIndicators.Remove(indicator);
    }

    /// <summary>
    /// A transform that already has an active indicator only has its lifetime refreshed. Otherwise
    /// a pooled indicator is spawned, bound to the transform and tracked until it calls
    /// RemoveHitIndicator.
    /// </summary>
    public void AddOnscreenHitIndicator(Transform t)
    {
        for(int i = 0; i < m_activeIndicators.Count; i++)
        {
            if(m_activeIndicators[i].target == t)
            {
                m_activeIndicators[i].ResetLifetime();
                return;
            }
        }

        UiHudHitIndicator spawn = PoolManager.Spawn("hudHitIndicator").GetComponent<UiHudHitIndicator>();
        spawn.Setup(t);
        m_activeIndicators.Add(spawn);
    }
}
