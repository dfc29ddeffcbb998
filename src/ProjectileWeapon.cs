/*
 * Projectile variant of Weapon. On the owning client, or on any copy when m_ProjectilesAreLocal is
 * set, Update watches the trigger against the fire-rate timer and fires directly, through the
 * animation path, or as a timed burst coroutine, and requests a reload when the clip runs dry.
 * TriggerWeapon aims from the bullet origin toward the crosshair and either fires locally or sends
 * the shot to all clients as an RPC with the network time as seed. OnNetWeaponFired then spawns
 * pooled projectiles whose spread is drawn from that seed, so receivers with the same seed compute
 * the same offsets.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

public class ProjectileWeapon : Weapon
{
    public AudioClip[] sfxShot;

    [Header("Projectile")]
    public bool ServerSide = false; // this will make the weapon server side.

    public string ProjectileName = "defaultProjectile";
    public float BulletThickness = 0.2f;
    public Color ProjectileTint = Color.yellow;
    public float RoundsPerMin = 600;
    public int BulletsPerShot = 1;
    public float DelayPerShot = 0f;
    public float ProjectileStrength = 1;
    public float ProjectileSpeed = 10;
    public float CrosshairTargetTrackingStrength = 0f;

    [Header("Handling")]
    public float Accuracy = 0.1f;

    [Header("References")]
    RaycastHit ShotHitInfo;
    float m_fireTimer;
    /// <summary>
    /// Seconds between shots, derived in Select from RoundsPerMin.
    /// </summary>
    float m_fireRate;
    ParticleSystem m_muzzle;
    bool m_isFiring;
    /// <summary>
    /// When set, TriggerWeapon spawns projectiles directly instead of sending an RPC, and Update
    /// also runs on copies owned by other clients.
    /// </summary>
    public bool m_ProjectilesAreLocal = false;

    void Awake()
    {
        base.Awake();
        Type = WeaponType.Projectile;
    }

    void OnDisable()
    {
        // Disabling mid-reload or mid-burst (which stops the burst) clears the flags so the weapon
        // can reload and fire again once re-enabled.
        base.OnDisable();
        isReloading = false;
        m_isFiring = false;
    }

    new void Update()
    {
        base.Update();
        // Pulls ammo above capacity back down to the clip size; a clipSize of 0 skips the clamp.
        if (ammoClip > clipSize && clipSize != 0)
        {
            ammoClip = clipSize;
        }

        if ((myOwner && myOwner.photonView.isMine) || m_ProjectilesAreLocal)     // allow local projectiles
        {
            if (!m_isFiring && TriggerPressed && myOwner.MyHp > 0)
            {
                // && binds tighter than ||, so this reads ammoClip > 0 || InfiniteAmmo || (local
                // projectiles on a copy owned by another client); such copies fire regardless of
                // ammo.
                if (ammoClip > 0 || InfiniteAmmo || m_ProjectilesAreLocal && !myOwner.photonView.isMine)
                {
                    if (Time.time >= m_fireTimer)
                    {
                        // Delayed bursts go through RepeatTrigger, which sets m_isFiring and so
                        // blocks new presses until the burst ends.
                        if (BulletsPerShot > 1 && DelayPerShot > 0)
                        {
                            StartCoroutine("RepeatTrigger");
                        }
                        else if (useAnimation)
                        {
                            TriggerPressedAnim();
                        }
                        else
                        {
                            TriggerWeapon();
                        }
                    }
                }
            }

            if ((ReleaseFireToReload && !TriggerPressed) || !ReleaseFireToReload)
            {
                if (ammoClip <= 0 && !isReloading && Time.time >= m_fireTimer)
                {
                    if (AmmoPocket > 0 || InfinitePocket)
                    {
                        RequestReload();
                    }
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        if (m_bulletOrigin && myOwner)
        {
            Gizmos.DrawLine(m_bulletOrigin.position, myOwner.CrosshairPosition);
        }
    }

    public override void Select()
    {
        base.Select();
        if (!isInitialized)
        {
            ammoClip = clipSize;
            // 600 rounds per minute gives 1 / 10 = 0.1 seconds between shots.
            m_fireRate = 1f / (RoundsPerMin / 60f);

            if (!m_muzzle)
            {
                m_muzzle = GetComponentInChildren<ParticleSystem>(true);
            }

            // Bullet origin search order: a child named bulletOrigin, then the muzzle particle's
            // transform, then the owner's BulletOrigin.
            Transform search = transform.Find("bulletOrigin");
            if (search)
            {
                m_bulletOrigin = search;
            }
            else if (m_muzzle)
            {
                m_bulletOrigin = m_muzzle.transform;
            }
            else
            {
                m_bulletOrigin = myOwner.BulletOrigin;
            }

            m_isServerOnly = ServerSide;
            isInitialized = true;
        }
        myOwner.MyAnimator.SetFloat("ReloadMultiplier", ReloadSpeedMultiplier);
    }

    // fire the weapon for the local, simulated client.
    public override void OnNetWeaponFired(Vector3 pos, Vector3 dir, int seed)
    {
        base.OnNetWeaponFired(pos, dir, seed);
        // Forwards to the four-argument override with projectile ID 0, so the HUD notice from the
        // base three-argument version is added on top of the shared spawn logic.
        OnNetWeaponFired(pos, dir, seed, 0);
    }

    // fire the weapon for the local, simulated client.
    public override void OnNetWeaponFired(Vector3 pos, Vector3 dir, int seed, int projectileID)
    {
        base.OnNetWeaponFired(pos, dir, seed, projectileID);
        // With useAnimation the ammo, sound, muzzle and Shoot trigger come from playUseAnim
        // instead, so they are skipped here.
        if (!useAnimation)
        {
            if (!InfiniteAmmo)
                ammoClip--;

            if (sfxShot.Length > 0)
            {
                m_audio.PlayOneShot(sfxShot[Random.Range(0, sfxShot.Length)]);
            }

            if (m_muzzle != null)
            {
                m_muzzle.Play(true);
            }

            myOwner.MyAnimator.SetTrigger("Shoot");
        }

        // Seeding with the shared seed makes the spread offsets below repeat identically for every
        // call that receives the same seed.
        Random.InitState(seed);
        // When DelayPerShot is positive, each RepeatTrigger step is its own shot, so one
        // projectile spawns per call; otherwise all BulletsPerShot spawn at once.
        for (int i = 0; i < (DelayPerShot > 0 ? 1 : BulletsPerShot); i++)
        {
            // Each axis gets an independent offset in [-Accuracy, Accuracy]; dir is not normalized
            // (its length is about the distance to the crosshair), so the same Accuracy yields a
            // smaller angle toward far targets.
            Vector3 spreadDir = dir + new Vector3(Random.Range(-Accuracy, Accuracy), Random.Range(-Accuracy, Accuracy), Random.Range(-Accuracy, Accuracy));

            GameObject proj = PoolManager.Spawn(ProjectileName);
            // ServerSide shots pass projectileID on to the projectile; other shots use the Setup
            // overload without one.
            if (ServerSide)
            {
                proj.GetComponent<PSK_Projectile>().Setup(myOwner, pos, Quaternion.LookRotation(spreadDir), projectileID);
            }
            else
            {
                proj.GetComponent<PSK_Projectile>().Setup(myOwner, pos, Quaternion.LookRotation(spreadDir));
            }

            // Tracking is requested only with a positive strength and a crosshair target ID other
            // than -1.
            if( CrosshairTargetTrackingStrength > 0 && myOwner.MyCrosshairTargetID != -1)
            {
                proj.GetComponent<PSK_Projectile>().TrackTarget(myOwner.MyCrosshairTargetID);
            }
            
        }
    }

    public override void TriggerPressedAnim()
    {
        base.TriggerPressedAnim();
        m_fireTimer = Time.time + m_fireRate;
    }

    public override void playUseAnim()
    {
        base.playUseAnim();
        if(!InfiniteAmmo)
            ammoClip--;

        if (sfxShot.Length > 0)
        {
            m_audio.PlayOneShot(sfxShot[Random.Range(0, sfxShot.Length)]);
        }

        if (m_muzzle != null)
        {
            m_muzzle.Play(true);
        }

        myOwner.MyAnimator.SetTrigger("Shoot");
    }


    /// <summary>
    /// Fires BulletsPerShot shots spaced DelayPerShot apart, checking once per frame, and stops
    /// early if the clip empties. With time starting at 0 the first shot fires at once; 3 shots at
    /// a 0.1 s delay land at about t, t+0.1 and t+0.2.
    /// </summary>
    IEnumerator RepeatTrigger()
    {
        m_isFiring = true;

        int shots = BulletsPerShot;
        float time = 0;
        while(shots > 0 && (ammoClip > 0 || InfiniteAmmo) )
        {
            if(Time.time >= time)
            {
                if (useAnimation)
                {
                    TriggerPressedAnim();
                }
                else
                {
                    TriggerWeapon();
                }
                time = Time.time + DelayPerShot;
                shots--;
            }
            yield return null;
        }

        m_isFiring = false;
    }


    public override void TriggerWeapon()
    {
        // Returns without firing or touching the timer while a reload is in progress.
        if (isReloading)
            return;

        // The aim vector runs from the bullet origin to the crosshair, plus a random offset of up
        // to one unit.
        Vector3 spread = myOwner.CrosshairPosition - m_bulletOrigin.position;
        spread += Random.insideUnitSphere;


        //NETWORK SIDE
        if (m_ProjectilesAreLocal)
        {
            // The seed is PhotonNetwork.time truncated to an int; OnNetWeaponFired uses it to seed
            // the spread.
            OnNetWeaponFired(m_bulletOrigin.position, (spread), (int)PhotonNetwork.time);
        }
        else
        {
            // Only the master client sends the synced variant with a freshly allocated view ID,
            // and only for ServerSide weapons; every other case sends OnFireWeapon.
            if (ServerSide && PhotonNetwork.isMasterClient)
            {
                myOwner.photonView.RPC("OnSyncFireWeapon", PhotonTargets.All, m_bulletOrigin.position, (spread), (int)PhotonNetwork.time, PhotonNetwork.AllocateViewID());
            }
            else
                myOwner.photonView.RPC("OnFireWeapon", PhotonTargets.All, m_bulletOrigin.position, (spread), (int)PhotonNetwork.time);
        }

        m_fireTimer = Time.time + m_fireRate;
    }

    void OnMatchEnd()
    {
        this.enabled = false;
        StopAllCoroutines();
    }

}
