/*
 * Builds each networked combatant in Awake and keeps its copies in step on all clients. Awake
 * reads the instantiation data to set the team, create the avatar under the character and bind its
 * hit boxes. It also gives and selects the starting weapon, fills health, and adds a name tag and
 * an aim-assist helper. Afterwards the owner's OnPhotonSerializeView writes pose, health, kills
 * and weapon index, and other clients read these back and ease toward the pose in Update. RPCs and
 * animation events are passed to the current weapon. Most members assume Awake has run and that
 * MyWeapons is not empty.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A combatant built from its instantiation data [avatar index, weapon index, team]. Receives the
/// weapons' RPCs and the animation events and passes them to the current weapon.
/// </summary>
public class Character : Damageable
{
    public Transform MyTransform;
    public Animator MyAnimator;
    [Tooltip("Eye point; weapons are held here.")]
    public Transform BulletOrigin;
    public GameObject prefCharacterTag;
    public float MoveSpeed = 4f;

    public int mKills;
    public List<Weapon> MyWeapons = new List<Weapon>();
    public int CurrentWeaponIndex;
    public int MyCrosshairTargetID = -1;
    public Vector3 CrosshairPosition;
    public bool IsSynced { get; private set; }

    /// <summary>
    /// The last pose received from the owner, which remote copies ease toward in Update. Awake
    /// seeds it with the spawn pose so they don't drift toward the origin before the first update
    /// arrives.
    /// </summary>
    private Vector3 m_netPosition;
    private Quaternion m_netRotation;

    protected virtual void Awake()
    {
        MyTransform = transform;
        if (!BulletOrigin)
        {
            BulletOrigin = MyTransform;
        }
        m_netPosition = MyTransform.position;
        m_netRotation = MyTransform.rotation;

        // Registering the component makes OnPhotonSerializeView run for this view; the Contains
        // check keeps a second entry out, which would make it serialize twice per update.
        if (!photonView.ObservedComponents.Contains(this))
        {
            photonView.ObservedComponents.Add(this);
        }

        object[] data = photonView.instantiationData;
        MyTeam = (Team)(int)data[2];

        // Bots wear an enemy, players one of the characters.
        GameObject[] avatars = this is BotController ? GAME.instance.Enemies : INVENTORY.instance.Characters;
        // The avatar is created before the Animator and hit-box searches below, so both can be
        // found inside it.
        m_avatar = Instantiate(avatars[(int)data[0]], MyTransform).GetComponent<CharacterAvatar>();
        if (!MyAnimator)
        {
            MyAnimator = GetComponentInChildren<Animator>();
        }
        // Inactive hit boxes are included, so every one names this character as MyOwner;
        // PSK_Projectile uses that owner to recognise friends.
        foreach (HitBox box in GetComponentsInChildren<HitBox>(true))
        {
            box.MyOwner = this;
        }

        // The starting weapon from data[1] becomes entry 0 and is selected at once.
        AddWeapon((int)data[1]);
        SetCurrentWeapon(0);

        MyHp = MaxHP;
        SetupTag();
        Instantiate(GameManager.instance.AimAssistHelper_Normal, MyTransform).GetComponent<SC_AimAssistHelper>().Setup(this);
    }

    protected virtual void Update()
    {
        // Other clients' characters glide to the last synced pose.
        if (!photonView.isMine)
        {
            // A factor of Time.deltaTime × 10 closes about a sixth of the gap per frame at 60 fps
            // (10/60 ≈ 0.17). Lerp clamps the factor at 1, so below 10 fps the copy snaps straight
            // to the pose.
            MyTransform.position = Vector3.Lerp(MyTransform.position, m_netPosition, Time.deltaTime * 10f);
            MyTransform.rotation = Quaternion.Slerp(MyTransform.rotation, m_netRotation, Time.deltaTime * 10f);
        }
    }

    void SetupTag()
    {
        if (prefCharacterTag)
        {
            Instantiate(prefCharacterTag).GetComponent<UiCharacterTag>().Setup(this);
        }
    }

    void AddWeapon(int index)
    {
        // The weapon is parented to BulletOrigin and keeps its inventory index in mID;
        // rpcAddWeapon matches on it, and PSK_Projectile sends it as the damage type.
        Weapon weapon = Instantiate(INVENTORY.instance.Weapons[index], BulletOrigin).GetComponent<Weapon>();
        weapon.mID = index;
        weapon.Deselect();
        MyWeapons.Add(weapon);
    }

    public Weapon GetCurrentWeapon()
    {
        return CurrentWeaponIndex < MyWeapons.Count ? MyWeapons[CurrentWeaponIndex] : null;
    }

    /// <summary>
    /// Switches locally; other clients follow through the synced index.
    /// </summary>
    public void SetCurrentWeapon(int index)
    {
        // Every other weapon is deselected before the chosen one is selected, so only one is
        // active. An index outside the list still deselects the others and then throws at
        // MyWeapons[index].
        for (int i = 0; i < MyWeapons.Count; i++)
        {
            if (i != index)
            {
                MyWeapons[i].Deselect();
            }
        }
        CurrentWeaponIndex = index;
        MyWeapons[index].Select();
    }

    // A weapon already carried gets a clip of ammo instead of a copy.
    [PunRPC]
    void rpcAddWeapon(int index)
    {
        // Weapons are matched by inventory index: picking up weapon 3 again adds clipSize ammo to
        // the one carried and selects it, while a new index appends a weapon and selects the last
        // entry.
        for (int i = 0; i < MyWeapons.Count; i++)
        {
            if (MyWeapons[i].mID == index)
            {
                MyWeapons[i].AddAmmo(MyWeapons[i].clipSize);
                SetCurrentWeapon(i);
                return;
            }
        }
        AddWeapon(index);
        SetCurrentWeapon(MyWeapons.Count - 1);
    }

    [PunRPC]
    void rpcRespawn(Vector3 pos, Quaternion rot)
    {
        // The synced pose is set as well, so a remote copy doesn't ease back toward where the
        // character died.
        MyTransform.position = m_netPosition = pos;
        MyTransform.rotation = m_netRotation = rot;
        MyHp = MaxHP;
        // Each call instantiates a new tag from prefCharacterTag.
        SetupTag();
    }

    #region Weapon RPCs and animation events
    [PunRPC]
    void OnFireWeapon(Vector3 pos, Vector3 dir, int seed)
    {
        // Replays a remote shot on the current weapon with the sender's origin, direction and
        // seed; the variant below also passes the id of a server-side shot.
        GetCurrentWeapon().OnNetWeaponFired(pos, dir, seed);
    }

    [PunRPC]
    void OnSyncFireWeapon(Vector3 pos, Vector3 dir, int seed, int projectileID)
    {
        GetCurrentWeapon().OnNetWeaponFired(pos, dir, seed, projectileID);
    }

    [PunRPC]
    void OnReloadWeapon()
    {
        MyAnimator.SetTrigger("Reload");
    }

    [PunRPC]
    void rpcFireAnim()
    {
        MyAnimator.SetTrigger("Use");
    }

    [PunRPC]
    void OnMelee()
    {
        GetCurrentWeapon().OnNetMelee();
    }

    // Animation event at the end of the reload state.
    void OnReloadComplete()
    {
        GetCurrentWeapon().OnReloadComplete();
    }

    // Animation event at the end of the use state: every client plays the use, the owner fires.
    void OnUseWeapon()
    {
        Weapon weapon = GetCurrentWeapon();
        weapon.playUseAnim();
        if (photonView.isMine)
        {
            weapon.TriggerWeapon();
        }
    }
    #endregion

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The write order here, position, rotation, health, kills and weapon index, must match the
        // read order below.
        if (stream.isWriting)
        {
            stream.SendNext(MyTransform.position);
            stream.SendNext(MyTransform.rotation);
            stream.SendNext(MyHp);
            stream.SendNext(mKills);
            stream.SendNext(CurrentWeaponIndex);
        }
        else
        {
            m_netPosition = (Vector3)stream.ReceiveNext();
            m_netRotation = (Quaternion)stream.ReceiveNext();
            // The first update places a character that arrived at its instantiation point.
            if (!IsSynced)
            {
                MyTransform.position = m_netPosition;
                MyTransform.rotation = m_netRotation;
                IsSynced = true;
            }
            // MyHp is unboxed as float, so the sender must write a float.
            MyHp = (float)stream.ReceiveNext();
            mKills = (int)stream.ReceiveNext();
            int weapon = (int)stream.ReceiveNext();
            // An index that isn't in this copy's MyWeapons yet is ignored, and a later update
            // tries again.
            if (weapon != CurrentWeaponIndex && weapon < MyWeapons.Count)
            {
                SetCurrentWeapon(weapon);
            }
        }
    }
}
