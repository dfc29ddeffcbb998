/*
 * Pooled effect entity: init runs one-time setup of the optional vfxDrawDecal and the GameEntity
 * base on first use, then on every call moves to the given pose, plays a random clip from SfxClips
 * and draws a decal if one is attached.
 */
using UnityEngine;


public class vfx_Particle : GameEntity 
{
    public AudioClip[] SfxClips;
    private vfxDrawDecal m_drawDecal;


    public void init(Vector3 pos, Quaternion rot)
    {
        if (!m_initialized)
        {
            m_drawDecal = GetComponent<vfxDrawDecal>();
            Init();
        }

        // vfxDrawDecal.init casts from the object's current position, so the move comes before it.
        m_transform.position = pos;
        m_transform.rotation = rot;

        playRandomSound(SfxClips);

        if (m_drawDecal)
        {
            m_drawDecal.init();
        }
    }

    void OnEnable()
    {
        base.OnEnable();
    }

    void Update() 
    {
        base.Update();
    }
}
