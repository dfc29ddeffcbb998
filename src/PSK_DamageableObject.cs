/*
 * Takes OnTakeDamage messages and subtracts their damage from HealthPoints. On the hit that takes
 * HP from above 0 to 0 or below, it spawns the death object, schedules destruction after
 * DestroyDelay, sets the animator bool, and disables the listed colliders.
 */
using UnityEngine;

[AddComponentMenu("Game Essentials/Projectile System Kit/PSK Damageable Object")]
public class PSK_DamageableObject : MonoBehaviour {

	[Tooltip("Total HP. Kill object whenever it is equal or less than 0")]
	public float HealthPoints = 100;
	public bool SetAnimBoolParam;
	[Tooltip("Set an animator if you want to set an animator bool to true when this object dies.")]
	public Animator Animator;
	public string AnimatorBoolParameter = "Dead";
	[Tooltip("How long after death before we destroy this object. Useful for delaying destroy until animation ends.")]
	public float DestroyDelay;

	[Tooltip("Colliders to disable when the object dies.")]
	public Collider[] CollidersToDisable;

	[Tooltip("Create an object on death?")]
	public GameObject deathInstantiation;

	void OnTakeDamage(PSK_DamageInfo info)
	{
		HealthPoints -= info.Damage;
		// HP can go negative: 100 HP taking 130 ends at -30. Death is handled once, as HP crosses 0.
		if(HealthPoints <=  0 && HealthPoints + info.Damage > 0)
		{
			if(deathInstantiation)
			{
				Instantiate(deathInstantiation, transform.position, deathInstantiation.transform.rotation);
			}
			// The delay lets a death animation play, while the colliders below are disabled at
			// once.
			Destroy(gameObject, DestroyDelay);
			if(Animator != null)
			{
				Animator.SetBool(AnimatorBoolParameter , true);
			}
			for(int i =0; i < CollidersToDisable.Length; ++i)
			{
				CollidersToDisable[i].enabled = false;
			}
		}
	}
}
