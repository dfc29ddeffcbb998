using UnityEngine;

/// <summary>
/// Health of a networked combatant. Damage is applied only on the owner's client, which shares the
/// result; HP may end below 0.
/// </summary>
public class Damageable : Photon.MonoBehaviour
{
    public float MyHp = 100;
    public float MaxHP = 100;
    public string MyNickname;
    public Team MyTeam;

    protected CharacterAvatar m_avatar;

    public CharacterAvatar GetAvatar()
    {
        return m_avatar;
    }

    /// <summary>
    /// Sent by the damage dealers on the attacker's client; the hit goes on to the owner.
    /// </summary>
    public void OnTakeDamage(PSK_DamageInfo info)
    {
        if (MyHp <= 0)
            return;

        if (PlayerController.instance && info.ownerID == PlayerController.instance.photonView.viewID && HudManager.instance)
        {
            HudManager.instance.showHitmarket();
        }

        // Scene objects such as bots have no owner; the master runs them.
        PhotonPlayer owner = photonView.owner != null ? photonView.owner : PhotonNetwork.masterClient;
        photonView.RPC("rpcTakeDamage", owner, info.Damage, info.ownerID);
    }

    [PunRPC]
    public void takeDirectDamage(int damage, string deathName)
    {
        ApplyDamage(damage, -1, deathName);
    }

    [PunRPC]
    void rpcTakeDamage(float damage, int attackerID)
    {
        ApplyDamage(damage, attackerID, null);
    }

    void ApplyDamage(float damage, int attackerID, string deathName)
    {
        // The dead take no more damage, so a death is handled once.
        if (MyHp <= 0)
            return;

        MyHp -= damage;

        PhotonView attacker = PhotonView.Find(attackerID);
        if (attacker && this == PlayerController.instance)
        {
            HudManager.instance.AddOnscreenHitIndicator(attacker.transform);
        }

        if (MyHp <= 0)
        {
            photonView.RPC("rpcDie", PhotonTargets.All, MyHp, attackerID, deathName);
        }
    }

    /// <summary>
    /// Runs on every client, so each one counts the kill.
    /// </summary>
    [PunRPC]
    void rpcDie(float hp, int killerID, string deathName)
    {
        MyHp = hp;

        PhotonView view = PhotonView.Find(killerID);
        Character killer = view ? view.GetComponent<Character>() : null;

        if (photonView.isMine)
        {
            MessagesManager.instance.UpdateRemoteLog(killer ? killer.MyNickname + " killed " + MyNickname : MyNickname + " " + deathName);
        }

        if (killer && killer != this)
        {
            killer.mKills++;
            if (killer == PlayerController.instance)
            {
                MessagesManager.instance.UpdateLocalLog("You killed " + MyNickname, killer.mKills);
                GlobalVals.Stat_TotalMPKills++;
                PlayerPrefs.SetInt("GlobalVals.Stat_TotalMPKills", GlobalVals.Stat_TotalMPKills);
            }
        }

        OnDied();
    }

    protected virtual void OnDied()
    {
    }
}
