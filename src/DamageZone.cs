/*
 * Damages players who enter this trigger by sending takeDirectDamage to each player's owner, and
 * it acts only on the client that owns that player. With RepeatRate at 0 or below it hits once on
 * entry; otherwise the player joins a list that DamageUpdate hits every RepeatRate seconds until
 * the player leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageZone : MonoBehaviour 
{
    public int Damage=100;
	public float RepeatRate;
	public string DeathName="DIED";
	List<Damageable> m_affectedDamageables = new List<Damageable>();

	// Use this for initialization
	void Start () 
	{
		if (RepeatRate > 0)
		{
			InvokeRepeating("DamageUpdate", 0, RepeatRate);
		}
	}

	void DamageUpdate()
	{
		for (int i = 0; i < m_affectedDamageables.Count; i++) 
		{
			// Dead players still in the list are skipped.
			if (m_affectedDamageables[i].MyHp > 0) 
			{
                m_affectedDamageables[i].photonView.RPC("takeDirectDamage", m_affectedDamageables[i].photonView.owner , Damage , DeathName );
			}
		}
	}

	void OnTriggerEnter(Collider Col)
	{
		if (!Col.CompareTag("Player"))
			return;

		Damageable d = Col.GetComponent<Damageable>();

		if (!d || !d.photonView.isMine)
			return;

		if (RepeatRate <= 0)
		{
			d.photonView.RPC("takeDirectDamage", d.photonView.owner, Damage, DeathName);
		}
		else
		{
			m_affectedDamageables.Add(d);
		}
	}

	void OnTriggerExit(Collider Col)
	{
		if (!Col.CompareTag("Player"))
			return;

		Damageable d = Col.GetComponent<Damageable>();
		
		if(!d || !d.photonView.isMine)
			return;

		if (m_affectedDamageables.Contains(d))
		{
			m_affectedDamageables.Remove(d);
		}
	}
}
