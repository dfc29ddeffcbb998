/*
 * Scatters up to m_SplatCount decals around a point m_yOffset above the object by casting rays in
 * random directions and placing MyDecalInfo wherever they hit m_Layers within m_Distance. With
 * m_OncePerCollider set, each collider gets at most one decal per init call.
 */
using UnityEngine;
using System.Collections.Generic;

public class vfxSplashDecal : MonoBehaviour
{
	public float m_yOffset = 1;
	public float m_Distance = 1;
	public LayerMask m_Layers;
	[Tooltip("Type of decal to spawn")]
	public DecalInfo MyDecalInfo;
	public int m_SplatCount = 5;
	public bool m_OncePerCollider = true;

	private RaycastHit m_lastHit;
	private Vector3 m_origin;

	protected List<Collider> m_hitColliders = new List<Collider>();


	public void init()
	{
		m_origin = transform.position + new Vector3 (0, m_yOffset, 0);
		// Clearing here limits the once-per-collider rule to a single init call.
		m_hitColliders.Clear ();
		for (int i = 0; i < m_SplatCount; i++) {		
			// A random unit direction scaled by m_Distance, turned from local to world space by
			// the object's rotation; Raycast itself caps the length at m_Distance.
			var direction = transform.TransformDirection (Random.onUnitSphere * m_Distance);
		
			if (Physics.Raycast (m_origin, direction, out m_lastHit, m_Distance, m_Layers)) {
		
				// Missed rays and repeat hits on a collider both move on to the next splat, so
				// fewer than m_SplatCount decals can appear.
				if (m_OncePerCollider && m_hitColliders.Contains (m_lastHit.collider)) {
					continue;
				}
				if (m_OncePerCollider) {
					m_hitColliders.Add (m_lastHit.collider);
				}
				DrawDecal ();
			}
		}
	}



	private void DrawDecal()
	{
		DecalManager.I.placeDecal (m_lastHit, MyDecalInfo);
	}
}
