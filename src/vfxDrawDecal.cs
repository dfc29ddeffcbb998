/*
 * Casts one ray from a point m_yOffset above the object along m_Direction, up to m_Distance and
 * against m_Layers, and has DecalManager place MyDecalInfo at the hit. init does this and also
 * records the origin that the gizmo draws from.
 */
using UnityEngine;
public class vfxDrawDecal : MonoBehaviour
{
	public Vector3 m_Direction;
	public LayerMask m_Layers;
	public float m_yOffset = 1;
	public float m_Distance = 1;
	[Tooltip("Type of decal to spawn")]
	public DecalInfo MyDecalInfo;

    private RaycastHit m_lastHit;
    private Vector3 m_origin;


    public void init()
    {
        m_origin = transform.position + new Vector3(0, m_yOffset, 0);
        if (Physics.Raycast(m_origin, m_Direction, out m_lastHit, m_Distance, m_Layers))
        {
            DecalManager.I.placeDecal(m_lastHit, MyDecalInfo);
        }
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
		// m_origin is only set by init, so before the first call the line starts at the zero
		// vector.
		Gizmos.DrawLine (m_origin, m_Direction * m_Distance + m_origin);
	}
}
