/*
 * Scope overlay that HudManager toggles. Show can swap the crosshair sprite, and OnWeaponFired
 * plays a ScaleTo animation only while the scope is active, fetching that component on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudScope : MonoBehaviour
{
	public Image MyCrosshairImage;

    private ScaleTo m_animScale;
    
	void Start() {
        
	}
	
	void Update() {
        
	}
    
    public void Show(Sprite spr = null)
    {
		if (spr != null) {
			MyCrosshairImage.sprite = spr;
		}
		gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnWeaponFired()
    {
        if (!gameObject.activeSelf) return;
        if (!m_animScale)
        {
            m_animScale = GetComponent<ScaleTo>();
        }
        m_animScale.Play();
    }
}
