using UnityEngine;

/// <summary>
/// Serializable so the inspector can edit it. ownerID and Position stay hidden there.
/// </summary>
[System.Serializable]
public class PSK_DamageInfo {

    public float Damage = 0;
    public int DamageType = 0;
    [HideInInspector]
    public int ownerID = 0;
    [HideInInspector]
    public Vector3 Position;
    public float m_DamageForce = 0;

    public bool allowMultiplier = false;
}
