using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// A player's character. On its owner's client it is the local player: it reads ControlManager,
/// drives the camera and picks up pickups.
/// </summary>
public class PlayerController : Character
{
    public static PlayerController instance;

    [Tooltip("Degrees per second at full look input and sensitivity 1.")]
    public float LookSpeed = 120f;
    public float CrosshairRange = 200f;
    public LayerMask CrosshairMask = -1;
    public float JumpSpeed = 8f;
    public float Gravity = 20f;

    private AimController m_aimController;
    private bool m_lastAim;
    private float m_verticalSpeed;

    protected override void Awake()
    {
        base.Awake();
        MyNickname = string.IsNullOrEmpty(photonView.owner.NickName) ? "Player " + photonView.owner.ID : photonView.owner.NickName;
        GameManager.instance.AllPlayers.Add(this);

        if (!photonView.isMine)
            return;

        instance = this;
        GameManager.instance.LocalPlayer = this;
        GAME.instance.SpectatedCharacter = this;
        GlobalVals.CamTrans = Camera.main ? Camera.main.transform : BulletOrigin;
        m_aimController = GetComponentInChildren<AimController>(true);
    }

    /// <summary>
    /// Other players' characters arrive at the instantiation point; the spawn waits up to a second
    /// for their first update so that it can pick a spot they do not hold.
    /// </summary>
    IEnumerator Start()
    {
        if (!photonView.isMine)
            yield break;

        float timeout = Time.realtimeSinceStartup + 1f;
        while (Time.realtimeSinceStartup < timeout && GameManager.instance.AllPlayers.Count(p => p.IsSynced) < PhotonNetwork.otherPlayers.Length)
        {
            yield return null;
        }
        PlaceAtSpawn();
    }

    void OnDestroy()
    {
        if (GameManager.instance)
        {
            GameManager.instance.AllPlayers.Remove(this);
        }
    }

    void PlaceAtSpawn()
    {
        GameManager.instance.GetSpawn(MyTransform);
        GlobalVals.CamTrans.rotation = MyTransform.rotation;
        GlobalVals.CamTrans.position = BulletOrigin.position;
    }

    public void Respawn()
    {
        CancelInvoke("Respawn");
        PlaceAtSpawn();
        photonView.RPC("rpcRespawn", PhotonTargets.All, MyTransform.position, MyTransform.rotation);
    }

    protected override void OnDied()
    {
        if (photonView.isMine && GAME.instance.CurrentMode.AutoRespawn)
        {
            Invoke("Respawn", GAME.instance.CurrentMode.RespawnTime);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (!photonView.isMine)
            return;

        ControlManager input = ControlManager.instance;
        Weapon weapon = GetCurrentWeapon();
        bool alive = MyHp > 0;

        Fall(alive && input.getInputJump());
        if (alive)
        {
            Vector2 move = input.getMoveAxis() * MoveSpeed * Time.deltaTime;
            Vector3 step = MyTransform.right * move.x + MyTransform.forward * move.y;
            // As a character controller does, the body is swept along the step: a step into a solid collider is not taken.
            if (!Physics.SphereCast(MyTransform.position + Vector3.up, 0.5f, step, out _, step.magnitude, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                MyTransform.position += step;
            }

            // The camera's own rotation is read back, so the aim assist's pull on it is kept.
            Vector2 look = input.getLookAxis() * GlobalVals.game_lookSensitivity * LookSpeed * Time.deltaTime;
            Vector3 angles = GlobalVals.CamTrans.eulerAngles;
            float yaw = angles.y + look.x;
            MyTransform.rotation = Quaternion.Euler(0f, yaw, 0f);
            GlobalVals.CamTrans.rotation = Quaternion.Euler(TOOLS.ClampAngle(angles.x - look.y, -80f, 80f), yaw, 0f);
            GlobalVals.CamTrans.position = BulletOrigin.position;
        }

        weapon.TriggerPressed = alive && input.getInputTrigger();
        // Aim toggles the scope on each press.
        bool aim = input.getInputAim();
        if (alive && aim && !m_lastAim)
        {
            weapon.ToggleAim();
        }
        m_lastAim = aim;
        if (alive && input.getInputReload())
        {
            weapon.RequestReload();
        }

        if (m_aimController)
        {
            m_aimController.enabled = alive && SETTINGS.instance && SETTINGS.instance.m_AllowAutoAim;
        }

        UpdateCrosshair();
    }

    /// <summary>
    /// Gravity pulls the player down until it stands on the solid collider below it; a jump starts
    /// only from there.
    /// </summary>
    void Fall(bool jump)
    {
        const float skin = 0.1f;
        RaycastHit ground;
        m_verticalSpeed -= Gravity * Time.deltaTime;
        float drop = -m_verticalSpeed * Time.deltaTime;
        if (drop >= 0f && Physics.Raycast(MyTransform.position + Vector3.up * skin, Vector3.down, out ground, skin + drop, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
        {
            MyTransform.position = new Vector3(MyTransform.position.x, ground.point.y, MyTransform.position.z);
            m_verticalSpeed = jump ? JumpSpeed : 0f;
            return;
        }
        MyTransform.position += Vector3.up * m_verticalSpeed * Time.deltaTime;
    }

    /// <summary>
    /// The crosshair point is the nearest solid hit along the camera's forward, other than this
    /// character; a character hit there becomes the crosshair target.
    /// </summary>
    void UpdateCrosshair()
    {
        Ray ray = new Ray(GlobalVals.CamTrans.position, GlobalVals.CamTrans.forward);
        float nearest = CrosshairRange;
        Character target = null;
        CrosshairPosition = ray.origin + ray.direction * CrosshairRange;

        foreach (RaycastHit hit in Physics.RaycastAll(ray.origin, ray.direction, CrosshairRange, CrosshairMask))
        {
            if (hit.collider.isTrigger || hit.distance >= nearest)
                continue;
            Character c = hit.collider.GetComponentInParent<Character>();
            if (c == this)
                continue;

            nearest = hit.distance;
            CrosshairPosition = hit.point;
            target = c;
        }

        if (HudManager.instance)
        {
            HudManager.instance.setCrosshairTarget(target);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        pickupScript pickup = col.GetComponent<pickupScript>();
        if (!pickup || !pickup.Active || !photonView.isMine || MyHp <= 0)
            return;

        switch (pickup.Class)
        {
            case pickupType.Health:
                MyHp = Mathf.Min(MyHp + pickup.Amount, MaxHP);
                GameManager.instance.OnGotHealth();
                break;
            case pickupType.Coin:
                GAME.instance.AddCoins((int)pickup.Amount);
                GameManager.instance.Coins_pickedUp += (int)pickup.Amount;
                break;
            case pickupType.Weapon:
                photonView.RPC("rpcAddWeapon", PhotonTargets.All, INVENTORY.instance.GetWeaponBasedOnPriority());
                GameManager.instance.OnGotWeapon();
                break;
        }

        pickup.Take(this);
    }
}
