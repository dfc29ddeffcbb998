/*
 * A pooled projectile that moves itself each frame with sphere casts and hits whatever lies in its
 * path. OnEnable resets it to the prefab's values. Setup then places it and, when the owner's
 * current weapon is a ProjectileWeapon, copies that weapon's speed, thickness, energy, tracking
 * and damage; TrackTarget may then bend its path toward a character. Each hit looks up the
 * collider's tag in TagSpecificInfo to take energy, spawn an effect and, on the one sending
 * client, send OnTakeDamage. When energy or Lifetime runs out, it goes back to PoolManager,
 * dealing area damage first if it has PSK_AreaOfEffectDamage.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Game Essentials/Projectile System Kit/PSK Projectile")]
public class PSK_Projectile : MonoBehaviour {

	[Tooltip("Units per second. A weapon's ProjectileSpeed replaces it in Setup.")]
	public float Speed = 50f;

	[Tooltip("Radius of the projectile. A weapon's BulletThickness replaces it in Setup.")]
	public float Thickness = 0.1f;

	[Tooltip("Damage to deal. A weapon's Damage replaces it in Setup.")]
	public float Damage = 10f;

	[Tooltip("How long does this projectile exist.")]
	public float Lifetime = 3f;

	[Tooltip("Projectile is despawned when energy falls to 0. A weapon's ProjectileStrength replaces it in Setup.")]
	public float DefaultEnergy = 1f;

	[Tooltip("Layers this projectile can affect.")]
	public LayerMask potentialTargets = -1;

	[Tooltip("Determine what happens when various tags are hit. EnergyLoss determines how strong a tag is. eg. 0->We pass right through (Water), 1->Instant stop (A metal wall)")]
	public PSK_ProjectileSurfaceInfo[] TagSpecificInfo;

	private Transform _transform;
	private Character _owner;
	/// <summary>
	/// Kept apart from _owner because a destroyed owner fails Unity's null test; such a projectile
	/// still counts as owned, and IsSender then returns false for it.
	/// </summary>
	private bool _hasOwner;
	private int _projectileID;
	private Transform _target;
	private float _speed;
	private float _thickness;
	private float _energy;
	private float _tracking;
	private float _deathTime;
	private PSK_AreaOfEffectDamage _areaDamage;
	/// <summary>
	/// The colliders hit in this life; clearing it in OnEnable lets a reused projectile hit them
	/// again.
	/// </summary>
	private List<Collider> _hit_colliders = new List<Collider>();
	private PSK_DamageInfo _dmg_info = new PSK_DamageInfo();

	// Pooled: every spawn starts from the prefab's values until Setup runs.
	void OnEnable()
	{
		_transform = transform;
		_areaDamage = GetComponent<PSK_AreaOfEffectDamage>();
		_owner = null;
		_hasOwner = false;
		_projectileID = 0;
		_target = null;
		_speed = Speed;
		_thickness = Thickness;
		_energy = DefaultEnergy;
		_tracking = 0f;
		// Lifetime is counted from enabling, not from Setup.
		_deathTime = Time.time + Lifetime;
		_hit_colliders.Clear();
		_dmg_info.Damage = Damage;
		_dmg_info.DamageType = 0;
		_dmg_info.ownerID = 0;
	}

	public void Setup(Character owner, Vector3 pos, Quaternion rot)
	{
		Setup(owner, pos, rot, 0);
	}

	/// <summary>
	/// A projectile ID comes with a server-side shot; its hits are then reported by the master
	/// client instead of the owner's client.
	/// </summary>
	public void Setup(Character owner, Vector3 pos, Quaternion rot, int projectileID)
	{
		_owner = owner;
		_hasOwner = true;
		_projectileID = projectileID;
		_transform.position = pos;
		_transform.rotation = rot;
		_dmg_info.ownerID = owner.photonView.viewID;

		ProjectileWeapon weapon = owner.GetCurrentWeapon() as ProjectileWeapon;
		// For any other weapon, the prefab's values set in OnEnable stay.
		if (weapon)
		{
			_speed = weapon.ProjectileSpeed;
			_thickness = weapon.BulletThickness;
			_energy = weapon.ProjectileStrength;
			_tracking = weapon.CrosshairTargetTrackingStrength;
			_dmg_info.Damage = weapon.Damage;
			_dmg_info.DamageType = weapon.mID;
		}
	}

	public void TrackTarget(int viewID)
	{
		PhotonView view = PhotonView.Find(viewID);
		if (view)
		{
			// Aims at the character's eye point; an id that isn't found leaves the current target
			// as it is.
			_target = view.GetComponent<Character>().BulletOrigin;
		}
	}

	void Update()
	{
		if (Time.time > _deathTime)
		{
			PoolManager.Despawn(gameObject);
			return;
		}

		if (_target)
		{
			// Each frame the projectile turns by a fraction _tracking × deltaTime of the remaining
			// angle; with strength 5 at 60 fps that is about 8%, and 0 keeps it flying straight.
			_transform.rotation = Quaternion.Slerp(_transform.rotation, Quaternion.LookRotation(_target.position - _transform.position), _tracking * Time.deltaTime);
		}

		// Sweeps this frame's path; a collider counts once, and the owner and teammates are
		// passed through.
		Vector3 forward = _transform.forward;
		Vector3 pos = _transform.position;
		// The length of path to sweep this frame: speed 50 at 0.02 s gives 1 unit.
		float remaining = _speed * Time.deltaTime;
		RaycastHit hit;
		while (remaining > 0f && Physics.SphereCast(pos, _thickness, forward, out hit, remaining, potentialTargets))
		{
			// The extra 0.01 starts the next cast beyond this surface so it isn't found again at
			// distance 0: remaining 1 with a hit at 0.4 moves pos by 0.41 and leaves 0.59.
			pos += forward * (hit.distance + 0.01f);
			remaining -= hit.distance + 0.01f;

			// Repeated or friendly hits still use up distance, which keeps the loop finite.
			if (_hit_colliders.Contains(hit.collider) || IsFriendly(hit.collider))
				continue;
			_hit_colliders.Add(hit.collider);

			OnHit(hit);
			// Energy is checked after every hit: with energy 1, two surfaces of EnergyLoss 0.5
			// stop the projectile at the second one.
			if (_energy <= 0f)
			{
				_transform.position = hit.point;
				// Area damage needs an owner to report it.
				if (_areaDamage && _owner)
				{
					_areaDamage.DealDamage(hit.point, _owner, _dmg_info);
				}
				PoolManager.Despawn(gameObject);
				return;
			}
		}
		// Any distance left is flown freely; when the last 0.01 push went past the end, remaining
		// is negative and is clamped to 0.
		_transform.position = pos + forward * Mathf.Max(remaining, 0f);
	}

	bool IsFriendly(Collider col)
	{
		if (!_owner)
			return false;

		HitBox box = col.GetComponent<HitBox>();
		Damageable victim = box ? box.MyOwner : col.GetComponent<Damageable>();
		// The owner always passes through its own shot; teammates do only when the current mode
		// has TeamPlay.
		return victim && (victim == _owner || (GAME.instance.CurrentMode.TeamPlay && victim.MyTeam == _owner.MyTeam));
	}

	// Damage is sent from one client only; ownerless projectiles (the demo) always send it.
	bool IsSender()
	{
		if (!_hasOwner)
			return true;
		if (_projectileID != 0)
			return PhotonNetwork.isMasterClient;
		return _owner && _owner.photonView.isMine;
	}

	void OnHit(RaycastHit hit)
	{
		// Every matching entry applies, so a tag listed twice takes energy twice; a tag that isn't
		// listed costs no energy and deals no damage.
		for (int i = 0; i < TagSpecificInfo.Length; ++i)
		{
			if (!hit.collider.CompareTag(TagSpecificInfo[i].Tag))
				continue;

			_energy -= TagSpecificInfo[i].EnergyLoss;
			GameObject fx = PoolManager.Spawn(TagSpecificInfo[i].hitFX);
			// The effect is placed surfaceOffset along the normal and faces out from the surface.
			fx.GetComponent<vfx_Particle>().init(hit.point + hit.normal * TagSpecificInfo[i].surfaceOffset, Quaternion.LookRotation(hit.normal));

			if (TagSpecificInfo[i].Damageable && IsSender())
			{
				// _transform moves only at the end of Update, so the position sent is where the
				// projectile stood at the start of the frame, not hit.point.
				_dmg_info.Position = _transform.position;
				hit.collider.SendMessage("OnTakeDamage", _dmg_info, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
