using UnityEngine;

// This behaviour is used to add an underwater effect to a camera.
// Add this behaviour to a camera in the scene that need to have the effect.
public class SE_FX_CameraUnderwater : MonoBehaviour {

    // The Y position of the water level.
    public float m_WaterY;

    // The fog mode we want to use.
    public FogMode m_UnderwaterFogMode = FogMode.Exponential;
    // The fog color we want to use.
    public Color m_UnderwaterFogColor;
    // The fog density we want to use.
    public float m_UnderwaterFogDensity;


    bool m_initialFogState;
    FogMode m_initialFogMode;
    Color m_initialFogColor;
    float m_initialFogDensity;

    Transform m_transform;
    bool m_isActive = false;

    /// <summary>
    /// Fog settings are captured once here. Any later changes to RenderSettings are overwritten
    /// when the effect is removed.
    /// </summary>
    void Start() {
        m_transform = transform;
        m_initialFogState = RenderSettings.fog;
        m_initialFogMode = RenderSettings.fogMode;
        m_initialFogColor = RenderSettings.fogColor;
        m_initialFogDensity = RenderSettings.fogDensity;
    }

    void Update() {
        // Only strictly below m_WaterY counts as underwater. m_isActive makes apply and remove run
        // only when the camera crosses the level, not every frame.
        if (m_transform.position.y < m_WaterY) {
            if (!m_isActive)
                ApplyEffect();
        }
        else {
            if (m_isActive)
                RemoveEffect();
        }
    }

    // A camera switched off underwater gives the fog back; Update applies it again on return.
    void OnDisable() {
        if (m_isActive)
            RemoveEffect();
    }

    // Apply underwater effect.
    public void ApplyEffect() {
        // RenderSettings are global, so this changes fog for every camera, not just this one.
        RenderSettings.fog       = true;
        RenderSettings.fogMode   = m_UnderwaterFogMode;
        RenderSettings.fogColor  = m_UnderwaterFogColor;
        RenderSettings.fogDensity = m_UnderwaterFogDensity;

        m_isActive = true;
    }

    // Remove underwater effect.
    public void RemoveEffect() {
        RenderSettings.fog = m_initialFogState;
        RenderSettings.fogMode = m_initialFogMode;
        RenderSettings.fogColor = m_initialFogColor;
        RenderSettings.fogDensity = m_initialFogDensity;

        m_isActive = false;
    }
}
