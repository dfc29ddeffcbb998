/*
 * Drives a continuous beam. While the component is enabled, a coroutine retraces the beam every
 * frame from the transform along its forward axis. Each step is a 0.2-radius sphere cast that
 * reflects off the surface it hits, and tracing stops when the length is used up, MaxBounce hits
 * are reached, or tag energy losses bring energy to 0. The traced points feed the LineRenderer.
 * Every RepeatHitPerSecond seconds the last hit collider gets impact effects and a damage message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Game Essentials/Projectile System Kit/PSK Beam Damage Dealer")]
[RequireComponent(typeof(LineRenderer))]
public class PSK_Beam : MonoBehaviour {

	[Tooltip("Maximum damage to deal.")]
	public int Damage = 10;

	[Tooltip("Time in seconds to deal repeated damage.")]
	public float RepeatHitPerSecond;

	[Tooltip("Maximum distance of the beam.")]
	public float MaxLength;
	
	[Tooltip("Max times the beam can bounce.")]
	public int MaxBounce =1;

	[Tooltip("Higher values results in less accurate projectile. eg. a rifle would be 0.")]
	public float Accuracy;

	[Tooltip("Layers this projectile can affect.")]
	public LayerMask potentialTargets;

	[Tooltip("Create an object on impact?")]
	public GameObject defaultImpactInstantiation;

	[Tooltip("Determine what happens when various tags are hit. Object can be an effect such as dust/sparks. EnergyLoss determines how strong a tag is. eg. 0->We pass right through (Water), 1->Instant stop (A metal wall)")]
	public PSK_ProjectileSurfaceInfo[] TagSpecificInfo;

	[Tooltip("Projectile is destroyed if energy falls below 0. You can change how much energy is lost for specific collissions below.")]
	public float DefaultEnergy  =1;

	[Tooltip("Function to call when we HIT something. eg: FunctionName(PSK_DamageInfo info)")]
	public string DamageMethod = "OnTakeDamage";
	/// <summary>
	/// Refilled from DefaultEnergy at the start of every trace, so energy loss never carries over
	/// between frames.
	/// </summary>
	private float _energy  =1;
	
	private Transform _transform;
	
	private int _current_bounce;
	private Vector3 _last_pos;
	private RaycastHit _last_hit;
	private List<Vector3> _beam_hit_points = new List<Vector3>();
	private LineRenderer _line_renderer;
	private PSK_DamageInfo _dmg_info = new PSK_DamageInfo();


	void OnEnable()
	{
		_transform = transform;
		_line_renderer = GetComponent<LineRenderer>();
		_energy = DefaultEnergy;

		// Each axis gets a random offset in [-Accuracy, Accuracy], applied once per enable, so the
		// beam keeps that aim until it is re-enabled; an Accuracy of 0 leaves the direction
		// unchanged.
		_transform.forward += new Vector3(Random.Range(-Accuracy,Accuracy),Random.Range(-Accuracy,Accuracy),Random.Range(-Accuracy,Accuracy));
		StartCoroutine("customUpdate");
	}
	IEnumerator customUpdate () 
	{
		float time = 0;
		while(enabled)
		{
			_beam_hit_points.Clear();

			// Each trace starts with the full MaxLength, and each hit subtracts the distance
			// travelled to it.
			float remainingLength = MaxLength;
			Vector3 forward = _transform.forward;
			_energy = DefaultEnergy;
			_last_pos = _transform.position;
			_beam_hit_points.Add( _last_pos);
			_current_bounce =0;

			// MaxBounce counts hits. With 1, the trace ends at the first hit and no reflected
			// segment is drawn; with 0, only the origin point is added.
			while(remainingLength > 0 && _current_bounce < MaxBounce)
			{
				if(Physics.SphereCast(_last_pos, 0.2f, forward, out _last_hit, remainingLength, potentialTargets))
				{
					// The next cast starts at the hit point and travels in the mirrored direction.
					forward = Vector3.Reflect(forward, _last_hit.normal);
					_last_pos = _last_hit.point;

					_beam_hit_points.Add(_last_pos);

					remainingLength -= _last_hit.distance;
					_current_bounce++;

					// Every matching entry subtracts its loss, so a tag listed twice costs twice.
					for(int i=0; i < TagSpecificInfo.Length; ++i)
					{
						if(_last_hit.collider.CompareTag(TagSpecificInfo[i].Tag))
						{
							_energy -= TagSpecificInfo[i].EnergyLoss;
						}
					}

					if(_energy <= 0)
						break;
				}
				else
				{
					// On a miss, the final point lies at the remaining length along the current
					// direction, and the trace ends.
					_beam_hit_points.Add( _last_pos + forward * remainingLength);
					break;
				}
			}
			
			_line_renderer.SetVertexCount(_beam_hit_points.Count);
			_line_renderer.SetPositions(_beam_hit_points.ToArray());		

				
			// Only the trace's final hit is damaged, not earlier bounce points. With
			// RepeatHitPerSecond at 0 or below, this fires every frame.
			if((_last_hit.collider != null) && time >= RepeatHitPerSecond)
			{
				doCollision(_last_hit);
				time = 0;
			}

			time += Time.deltaTime;
			yield return null;
		}

	
	}
	/// <summary>
	/// Returns B pushed 0.01 further along A to B; for example, A (0,0,0) and B (0,0,2) give
	/// (0,0,2.01).
	/// </summary>
	Vector3 LineRendererVertexFix(Vector3 A, Vector3 B)
	{
		Vector3 ab = B - A;
		
		Vector3 diff = Vector3.Normalize(ab) * 0.01f;
		diff += B;
		return diff;
	}
	/// <summary>
	/// Spawns a pooled effect for every tag entry that matches. The default prefab is used only
	/// when none match, and the damage is sent up the hierarchy with Position set to the beam
	/// origin.
	/// </summary>
	private void doCollision(RaycastHit mLastHit)
	{
		Collider hitCollider = mLastHit.collider;

		int found = 0;
		for(int i = 0; i < TagSpecificInfo.Length; ++i)
		{
			if(hitCollider.CompareTag(TagSpecificInfo[i].Tag))
			{
				GameObject fx = PoolManager.Spawn(TagSpecificInfo[i].hitFX);
				fx.GetComponent<vfx_Particle>().init(mLastHit.point, Quaternion.LookRotation(mLastHit.normal));
				found++;
			}	
		}
		if(found == 0 && defaultImpactInstantiation != null)
		{
			Instantiate(defaultImpactInstantiation, mLastHit.point, Quaternion.LookRotation(mLastHit.normal));
		}	

		_dmg_info.Damage = Damage;
		_dmg_info.Position = _transform.position;
		hitCollider.SendMessageUpwards(DamageMethod , _dmg_info , SendMessageOptions.DontRequireReceiver);
	}
}
