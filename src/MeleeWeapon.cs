/*
 * Melee variant of Weapon: only the owning client polls the trigger, starting an attack animation
 * once the cooldown has passed and asking for a reload when the clip is empty. Select fills the
 * clip and caches the damage collider and particle system on first use, playUseAnim spends ammo
 * and plays sound and particles, and OnNetMelee hands the owner to the collider damage component.
 */
using UnityEngine;

public class MeleeWeapon : Weapon
{
    [Header("damage")]
    public float AttacksPerMinute = 1;
    [Header("aesthetics")]
    public AudioClip[] sfxAttack;

    [Header("References")]
    RaycastHit ShotHitInfo;
    /// <summary>
    /// Time.time at which the next attack may start; TriggerPressedAnim and TriggerWeapon push it
    /// forward by m_useRate.
    /// </summary>
    float m_useTimer;
    float m_useRate;
    ParticleSystem m_muzzle;
    PSK_ColliderDamage m_colliderDamage;

    void Awake()
    {
        base.Awake();
        Type = WeaponType.Melee;
    }

    void OnDisable()
    {
        base.OnDisable();
    }

    new void Update()
    {
        if (!myOwner.photonView.isMine)
        {
            return;
        }
        base.Update();

        // A press only starts the animation through TriggerPressedAnim; ammo is spent later, in
        // playUseAnim.
        if (TriggerPressed && myOwner.MyHp > 0)
        {
            if (ammoClip > 0 || InfiniteAmmo)
            {
                if (Time.time >= m_useTimer)
                {
                    TriggerPressedAnim();
                }
            }
        }

        // With ReleaseFireToReload set, the automatic reload waits until the trigger is released;
        // otherwise it can start while the trigger is held.
        if ( ( ReleaseFireToReload && !TriggerPressed) || !ReleaseFireToReload)
        {
            if (ammoClip <= 0 && !isReloading && Time.time >= m_useTimer)
            {
                if (AmmoPocket > 0 || InfinitePocket)
                {
                    RequestReload();
                }
            }      
        }
    }

	void OnDrawGizmos ()
	{
	}

    public override void Select()
    {
        base.Select();

        if (!isInitialized)
        {
            // Converts attacks per minute into seconds between attacks: 30 per minute gives 1 /
            // 0.5 = 2 seconds.
            m_useRate = 1f / (AttacksPerMinute / 60f);
            ammoClip = clipSize;
            m_colliderDamage = GetComponentInChildren<PSK_ColliderDamage>();
            if (!m_muzzle)
            {
                m_muzzle = GetComponentInChildren<ParticleSystem>(true);
            }

            isInitialized = true;
        }
        myOwner.MyAnimator.SetFloat("ReloadMultiplier", ReloadSpeedMultiplier);
    }

    public override void OnNetMelee()
    {
        m_colliderDamage.Setup(myOwner);
    }
    public override void TriggerPressedAnim()
    {
        base.TriggerPressedAnim();
        m_useTimer = Time.time + m_useRate;
    }

    public override void playUseAnim()
    {
        base.playUseAnim();
        if (!InfiniteAmmo)
            ammoClip--;

        if (sfxAttack.Length > 0)
        {
            m_audio.PlayOneShot(sfxAttack[Random.Range(0, sfxAttack.Length)]);
        }
        Debug.Log(sfxAttack.Length);
        if (m_muzzle != null)
        {
            m_muzzle.Play(true);
        }
    }

    public new void AddAmmo(int ammo)
    {
        base.AddAmmo(ammo);
    }

    public override void TriggerWeapon()
    {
        // Unlike TriggerPressedAnim, this path sends an OnMelee RPC to every client directly, and
        // it also restarts the cooldown.
        myOwner.photonView.RPC("OnMelee", PhotonTargets.All);
        m_useTimer = Time.time + m_useRate;
    }

    void OnMatchEnd()
    {
        this.enabled = false;
        StopAllCoroutines();
    }

}
