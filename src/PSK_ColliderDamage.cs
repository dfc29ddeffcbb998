/*
 * Runs a short-lived damage volume on a child collider. Awake turns the collider off. Setup turns
 * it on for Lifetime seconds and reads the damage and the weapon from the owner's current weapon.
 * With RepeatDamage and no DestroyAfter, Setup also starts a coroutine that blinks the collider.
 * Contact and trigger events skip friendly hit boxes and pass targets to DealDamage, which spends
 * energy per matching tag, messages damage, and ends the volume when energy runs out. Update ends
 * the volume after its lifetime. PSK_ProjectileSurfaceInfo holds the per-tag settings that both
 * damage dealers read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Game Essentials/Projectile System Kit/PSK Collider Damage Dealer")]
public class PSK_ColliderDamage : MonoBehaviour {

	/// <summary>
	/// Set only by the first Setup call; later calls keep that owner but still reread the weapon
	/// from the character passed in.
	/// </summary>
	public Damageable MyOwner;
	[Tooltip("Maximum damage to deal.")]
	public float Damage;

	[Tooltip("How long does this projectile exist.")]
	public float Lifetime = 0.5f;

	[Tooltip("Destroy this object after we deal damage?")]
	public bool DestroyAfter;

	[Tooltip("Repeatedly deal damage while active? eg: Fire.")]
	public bool RepeatDamage;

	[Tooltip("Time in seconds to deal repeated damage.")]
	public float RepeatHitPerSecond;

	[Tooltip("Determine what happens when various tags are hit. Object can be an effect such as dust/sparks. EnergyLoss determines how strong a tag is. eg. 0->We pass right through (Water), 1->Instant stop (A metal wall)")]
	public PSK_ProjectileSurfaceInfo[] TagSpecificInfo;
	
	[Tooltip("Additional hit SFX")]
	public AudioClip m_HitSfx;

	/// <summary>
	/// Only ever lowered, and Setup does not restore it, so energy spent before a re-arm stays
	/// spent.
	/// </summary>
	private float _energy  =1;

	private Transform _transform;
	private Collider _collider;
	private bool _initialized;
	private float m_lifeTime;
	private Vector3 m_startPosition;
	private Weapon m_weapon;
	private AudioSource m_audio;

	private List<Collider> _hit_colliders = new List<Collider>();
	protected PSK_DamageInfo m_dmgInfo = new PSK_DamageInfo();

	/// <summary>
	/// Needs a collider on this object or a child, and keeps it off so nothing is hit before Setup.
	/// </summary>
	void Awake()
	{
		if(!_collider)
		{
			_collider = GetComponentInChildren<Collider>();		
		}
		_collider.enabled = false;
		m_audio = GetComponent<AudioSource>();
	}
	public void Setup(Character p)
	{
		if(!_initialized)
		{
			MyOwner = p;
			_initialized = true;
			_transform = transform;
			if(!_collider)
			{
				_collider = GetComponentInChildren<Collider>();		
			}		
		}

		_collider.enabled = true;
		// An absolute Time.time deadline that both Update and RepeatUpdate compare against.
		m_lifeTime = Time.time + Lifetime;
		// Cleared so that targets hit during the previous arming can be hit again.
		_hit_colliders.Clear();
		m_weapon = p.GetCurrentWeapon();
		Damage = p.GetCurrentWeapon().Damage;
		// Stopped before starting so that repeated Setup calls never leave two blinking coroutines
		// running.
		if(RepeatDamage && !DestroyAfter)
		{
			StopCoroutine("RepeatUpdate");
			StartCoroutine("RepeatUpdate");
		}
	}
	void Update()
	{
		if(Time.time > m_lifeTime)
		{
			if(DestroyAfter)
			{
				Destroy(gameObject);	
			}
			else if(_collider)
			{
				_collider.enabled = false;
			}
		}
	}
	IEnumerator RepeatUpdate () 
	{
		float time = 0;
		bool on = true;
		// Toggles only while armed: lifetime and energy shutdowns stay in force.
		while(enabled && Time.time <= m_lifeTime && _energy > 0)
		{
			// Example: with RepeatHitPerSecond at 1, the first toggle at 0.5 s re-enables the
			// already-enabled collider. After that, it is off for 0.5 s and then on for 0.5 s, in
			// turn.
			if(time >= RepeatHitPerSecond*0.5f) //We can double it because we're turning on/off our collider instead of a single check
			{
				_collider.enabled = on;
				time = 0;
				on = !on;
			}
			time += Time.deltaTime;
			yield return null;
		}
	}
	void OnCollisionEnter(Collision col)
	{
		HitBox m_box = col.collider.GetComponent<HitBox>();
		if(m_box)
		{
			// The team is compared with no team-play check, so any hit box on the owner's team is
			// skipped.
			if(m_box.MyOwner == MyOwner || m_box.MyOwner.MyTeam == MyOwner.MyTeam)
			{
				return;
			}
		}

		// Effects below spawn even when DealDamage returns early for an already-recorded collider.
		DealDamage(col.collider);
		for(int i =0; i < TagSpecificInfo.Length; ++i)
		{	
			if(col.collider.CompareTag(TagSpecificInfo[i].Tag))
			{
				GameObject fx = PoolManager.Spawn(TagSpecificInfo[i].hitFX);
				// Uses the first contact's point and normal for the effect.
				fx.GetComponent<vfx_Particle>().init(col.contacts[0].point, Quaternion.LookRotation(col.contacts[0].normal));
			}	
		}

	}
	void OnTriggerEnter(Collider col)
	{
		HitBox m_box = col.GetComponent<HitBox>();
		if(m_box)
		{
			if(m_box.MyOwner == MyOwner || m_box.MyOwner.MyTeam == MyOwner.MyTeam)
			{
				return;
			}
		}
		
		DealDamage(col);
		for(int i =0; i < TagSpecificInfo.Length; ++i)
		{
			if(col.CompareTag(TagSpecificInfo[i].Tag))
			{
				GameObject fx = PoolManager.Spawn(TagSpecificInfo[i].hitFX);
				// Triggers have no contact points, so the effect goes at the closest point on the
				// target's bounds, with no rotation.
				fx.GetComponent<vfx_Particle>().init(col.ClosestPointOnBounds(_transform.position), Quaternion.identity);
			}	
		}
	}
	void DealDamage (Collider hitCollider) {
		// A collider already recorded since the last Setup is ignored. Only colliders matching a
		// tag entry get recorded, and none with RepeatDamage, so its hits repeat.
		for(int i=0; i < _hit_colliders.Count; ++i)
		{
			if(_hit_colliders[i] == hitCollider)
			{
				return;
			}
		}
		for(int i =0; i < TagSpecificInfo.Length; ++i)
		{
			if(hitCollider.CompareTag(TagSpecificInfo[i].Tag))
			{
				if(!RepeatDamage)
					_hit_colliders.Add(hitCollider);
				// Example: starting from 1 energy with a loss of 0.4, the energy goes to 0.6, then
				// 0.2, then -0.2, so the third such hit shuts the volume.
				_energy -= TagSpecificInfo[i].EnergyLoss;
				if(TagSpecificInfo[i].Damageable)
				{
					
					// Energy and the hit record change on every client, but only the owner's
					// client sends damage. The damage is the weapon's full value, with no falloff.
					if(MyOwner.photonView.isMine)
					{
						m_dmgInfo.ownerID = MyOwner.photonView.viewID;
						m_dmgInfo.DamageType = m_weapon.mID;
						m_dmgInfo.Damage = Damage;
						m_dmgInfo.Position = _transform.position;
						hitCollider.SendMessage("OnTakeDamage" , m_dmgInfo , SendMessageOptions.DontRequireReceiver);
					}
	
					if(m_audio && m_HitSfx)
					{
						m_audio.PlayOneShot(m_HitSfx);
					}
				}
			}
		}

		// Any positive RepeatHitPerSecond makes physics ignore this pair until the collider is next
		// turned off, as RepeatUpdate does.
		if(RepeatHitPerSecond > 0)
		{
			Physics.IgnoreCollision(_collider , hitCollider);
		}

		// Checked after every call, including one for an untagged collider that cost no energy.
		if(_energy <= 0)
		{
			if(DestroyAfter)
			{
				Destroy(gameObject);	
			}
			else
			{
				_collider.enabled = false;
			}
		}

	}
}

[System.Serializable]
public class PSK_ProjectileSurfaceInfo
{
	[Tooltip("Tag to react to.")]
	public string Tag;

	/// <summary>
	/// Passed as a key to PoolManager.Spawn, and the spawned object must carry a vfx_Particle
	/// component.
	/// </summary>
	public string hitFX;

	[Tooltip("How much energy is lost when this tag is hit.")]
	public float EnergyLoss;

	[Tooltip("Whats the chance of bouncing off this surface.")]
	public float bounceChance;

	public bool Damageable;

	
	public float surfaceOffset = 0.2f;

}
