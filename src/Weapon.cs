/*
 * Base class for weapons held by a Character: it stores ammo, reload and scope state and exposes
 * virtual hooks that subclasses override for firing. Select finds the owning Character, audio
 * source and renderers, plays the ready sound and sets the animator's weapon class before
 * activating the object; Deselect only deactivates it. Reloads are requested through an
 * OnReloadWeapon RPC and finished by OnReloadComplete, which moves ammo from the pocket into the
 * clip.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [HideInInspector]
    public bool mIsSniping = false;             // is sniping?
    [HideInInspector]
    public int mID = 0;
    [HideInInspector]
    public WeaponType Type;          // weapontype
    // loadout stuff
    public int Priority = 0;
    public int AnimationGroupID = 0;
    [HideInInspector]
    public bool IsInLoadout = false;

    [Header("Settings")]
    public bool CanSnipe = false;
    public Sprite refScopeSprite;
    public float ZoomFieldOfView;
    public bool useAnimation = false;
    public bool TriggerPressed = false;
    public bool ReleaseFireToReload = false;
    public bool InfiniteAmmo = false;                 // need ammo?
    public bool InfinitePocket = false;
    public bool isReloading = false;

    [Header("Damage")]
    public float PhysicalForce = 10f;
    public float Damage = 10f; //power of weapon bullet
    public float MaxEffectiveRange = 250;
    public float MinEffectiveRange = 25;

    [Header("Aesthetics")]
    public bool CreateDecal = false;
    [Tooltip("Type of decal to spawn")]
    public DecalInfo MyDecalInfo;
    public AudioClip sfxReady;
    public AudioClip sfxReload;

    [Header("Ammo")]
    public float ReloadSpeedMultiplier = 1;
    public int ammoClip = 32;
    public int clipSize = 32;
    public int AmmoPocket = 128;
    public int AmmoPocketLimit = 256;

    protected bool isInitialized = false;
    protected bool m_isServerOnly = false;
    protected AudioSource m_audio;

    protected Character myOwner;


    // references
    RaycastHit ShotHitInfo;
    protected Transform m_bulletOrigin;
    public Transform myBulletOrigin {  get { return m_bulletOrigin; } protected set { m_bulletOrigin = value; } }

    Renderer[] m_renderers;
    bool m_last_isSniping = false;


    public void Awake()
    {
        // In the menu state the component is disabled at once, so its per-frame Update does not
        // run.
        if (GAME.instance.CurrentState == GameState.Menu)
        {           
            this.enabled = false;
            return;
        }
    }

    public void Update()
    {
    }

    public void OnDisable()
    {
        // Losing the object ends scoping, so the weapon comes back unscoped.
        mIsSniping = false;
    }


	void OnDrawGizmos ()
	{
	}


    virtual public void Select()
    {
        // myOwner is looked up here, not in Awake, so Select has to run before anything that uses
        // myOwner.
        if (!isInitialized)
        {
            myOwner = GetComponentInParent<Character>();
            if (!m_audio)
            {
                m_audio = GetComponent<AudioSource>();
            }
            m_renderers = GetComponentsInChildren<Renderer>();
        }

        if (m_audio)
        {
            m_audio.PlayOneShot(sfxReady);
        }
        myOwner.MyAnimator.SetInteger("WeapClass", AnimationGroupID);
        gameObject.SetActive(true);
    }

    public void Deselect()
    {
        gameObject.SetActive(false);
    }

    virtual public void OnReloadComplete()
    {
        // Example: clip size 32 with 5 left and 10 in the pocket gives ammoToFill 27; the clip
        // gains min(27, 10) = 10 to reach 15, and the pocket drops by 10 to 0.
        int ammoToFill = clipSize - ammoClip;
        ammoClip += Mathf.Clamp(ammoToFill, 0, AmmoPocket);
        AmmoPocket -= Mathf.Clamp(InfinitePocket ? 0 : ammoToFill, 0, AmmoPocket);

        m_audio.PlayOneShot(sfxReady);
        isReloading = false;
    }
    virtual public void RequestReload()
    {
        // Nothing happens if a reload is already running, the clip is full, or the pocket is empty
        // without InfinitePocket; starting one also leaves the scope.
        if (isReloading == false && ammoClip < clipSize)
        {          
            if (AmmoPocket > 0 || InfinitePocket)
            {           
                isReloading = true;
                myOwner.photonView.photonView.RPC("OnReloadWeapon", PhotonTargets.All);
                m_audio.PlayOneShot(sfxReload);
                mIsSniping = false;
            }
        }
    }

    virtual public void ToggleAim()
    {
        // Scoping is refused for weapons that cannot snipe, for inactive weapons, and during a
        // reload.
        if (CanSnipe == false || this.gameObject.activeSelf == false || isReloading == true)
            return;

        // flip the state of scoping on or off.         
        mIsSniping = !mIsSniping;
    }

    virtual public void TriggerWeapon()
    {
        
    }

    virtual public void OnNetWeaponFired(Vector3 pos, Vector3 dir, int seed)
    {
        // The HUD only hears about shots fired by the local player's own character.
        if (PlayerController.instance == myOwner)
        {
            HudManager.instance.OnWeaponFired();
        }
    }
    virtual public void OnNetWeaponFired(Vector3 pos, Vector3 dir, int seed, int projectileID)
    {
    }
    virtual public void OnNetMelee()
    {
    }

    virtual public void TriggerPressedAnim()
    {
        myOwner.photonView.RPC("rpcFireAnim", PhotonTargets.All);
    }

    virtual public void playUseAnim()
    {
        myOwner.MyAnimator.SetTrigger("Shoot");
    }

    virtual public bool HasSufficientAmmo()
    {
        // InfinitePocket alone counts as sufficient, even with an empty clip.
        return (ammoClip > 0 || InfiniteAmmo || InfinitePocket);
    }

    virtual public void AddAmmo(int ammo)
    {
        AmmoPocket += ammo;

        // Example: limit 256, pocket 200, adding 100 gives 300, which is clamped to 256.
        if(AmmoPocket >= AmmoPocketLimit)
        {
            AmmoPocket = AmmoPocketLimit;
        }
    }

    virtual public bool IsReloading()
    {
        return isReloading;
    }

    virtual public bool IsServerOnly()
    {
        return m_isServerOnly;
    }
}
