/*
 * Deals area damage around a point. DealDamage gathers colliders on the potentialTargets layers
 * within Radius, skips hit boxes that belong to the owner or, in team play, to the owner's team,
 * and finds a distance to each remaining target. It then scales the base damage by DamageFalloff
 * read at distance/Radius. When blocking tags are set, the distance comes from a ray walked toward
 * the target. A collider with a blocking tag ahead of the target stops that walk, and the target
 * gets no damage.
 */
using UnityEngine;
using System.Linq;

[AddComponentMenu("Game Essentials/Projectile System Kit/PSK Area Of Effect Damage Dealer")]
public class PSK_AreaOfEffectDamage : Photon.MonoBehaviour {

	[Tooltip("The range of this effect")]
	public float Radius = 10f;
	public AnimationCurve DamageFalloff;
	
	[Tooltip("Layers that can be detected by AOE.")]
	public LayerMask potentialTargets;

	[Tooltip("All layers to include in barrier confirmation check.")]
	public LayerMask affectedLayers;

	[Tooltip("Tags that can block the confirmation check.")]
	public string[] m_BlockingTags;

	private bool m_isInitialised;
	private Transform m_transform;
	private float m_distanceToHit;

	/// <summary>
	/// dmgInfo is changed in place: Position becomes pos, and Damage and ownerID are overwritten
	/// for each target. Example: with Radius 10, a target 4 units away reads the curve at 0.4, and
	/// a curve value of 0.5 turns 50 base damage into 25.
	/// </summary>
	public void DealDamage (Vector3 pos, Character owner, PSK_DamageInfo dmgInfo) {
		if(!m_isInitialised)	
		{
			m_transform = transform;
			m_isInitialised = true;
		}

		float hitDistance=0;
		dmgInfo.Position = pos;
		// Taken before the loop because dmgInfo.Damage is overwritten for each target; without it
		// the falloff would compound from one target to the next.
		float baseDamage = dmgInfo.Damage;
		Collider[] hitColliders = Physics.OverlapSphere(dmgInfo.Position , Radius , potentialTargets);
		for(int i=0; i < hitColliders.Length; ++i)
		{
			// Reset for each target so that a target the ray never reaches keeps 0 and is skipped
			// below.
			hitDistance = 0;
			Debug.Log(hitColliders[i]);
			// Distance plus 0.5 is used as the ray length; a center 3 units away gives a
			// 3.5 unit ray.
			m_distanceToHit = TOOLS.Distance(dmgInfo.Position,hitColliders[i].bounds.center) + 0.5f;
			HitBox m_hitBox = hitColliders[i].GetComponent<HitBox>();

			// Colliders without a HitBox are never filtered here, and the team test runs only in
			// team play with a non-null owner.
			if(m_hitBox && 
				(m_hitBox.MyOwner == owner || (GAME.instance.CurrentMode.TeamPlay && owner && m_hitBox.MyOwner.MyTeam == owner.MyTeam)))
			{
				continue;
			}

			if(m_BlockingTags.Length > 0)
			{
				DEBUG.instance.DrawLine(dmgInfo.Position, dmgInfo.Position + (hitColliders[i].bounds.center - dmgInfo.Position) * m_distanceToHit, 10f, Color.red);
				RaycastHit[] hits = Physics.RaycastAll(dmgInfo.Position , hitColliders[i].bounds.center - dmgInfo.Position,
					m_distanceToHit, affectedLayers);

				// Sorted nearest first because RaycastAll gives no guaranteed order; this lets a
				// nearer blocker end the walk before the target is reached.
				foreach(RaycastHit hit in hits.OrderBy(x=>x.distance))
				{
					if(m_BlockingTags.Contains(hit.collider.tag))
						break;
					Debug.Log(string.Format("hit: {0} current:{1}", hit.collider, hitColliders[i]));
				
					if(hit.collider == hitColliders[i])
					{
						Debug.Log(string.Format("dmg: {0} falloff:{1}", dmgInfo.Damage, DamageFalloff.Evaluate(hit.distance/Radius)));
						hitDistance = hit.distance;
						break;
					}	
				}			
			}
			else
			{
				// With no blocking tags the curve is read at the distance to the target's centre.
				hitDistance = Vector3.Distance(dmgInfo.Position, hitColliders[i].bounds.center);
			}
			

			// Zero means no damage, which is the case for a blocked target or one the ray did not
			// reach.
			if(hitDistance > 0)
			{		
				dmgInfo.Damage = baseDamage * DamageFalloff.Evaluate(hitDistance / Radius);
						
				// Only the client that owns the attacker sends the damage, and a null owner sends
				// nothing.
				if(owner && owner.photonView.isMine)
				{
					dmgInfo.ownerID = owner.photonView.viewID;
					hitColliders[i].SendMessage("OnTakeDamage" , dmgInfo , SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	void GetColliderPosition()
	{

	}
	/// <summary>
	/// The gizmo is centred on this object, not on the pos passed to DealDamage.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, Radius);
	}
}
