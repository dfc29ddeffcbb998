/*
 * Runs survival mode as a series of enemy waves. Outside that mode the component destroys itself;
 * otherwise every client runs WaveProgressionRoutine, but only the master waits out
 * TimeBetweenWaves, announces the wave and spawns enemies. The master's wave state streams to the
 * others through OnPhotonSerializeView, which is what moves their loops forward. A wave ends once
 * spawning is done and either the remaining count or the number of living enemies reaches zero.
 * Then the next wave starts, or the match ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SurvivalEnemy
{
	public GameObject prefab;
	public float chance;
}

[System.Serializable]
public class SurvivalWave
{
	public string WaveDescription;
	public SurvivalEnemy[] PossibleEnemies;
	public int TotalEnemies = 15;
	public int MaxActiveMonsters = 3;

	// For each player at the start of a round, increase the monster counts by this amount
	public float PerPlayerMultiplier = 1;
}

public class SurvivalManager 
	: Photon.MonoBehaviour
{
	public static SurvivalManager instance;

	public int CurrentWave;
	public int WaveRemainingEnemies;
	public double TimeToNextWave;
	public float TimeBetweenWaves = 5;
	public SurvivalWave[] Waves;

	private int m_enemiesSpawned;

    void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		if (GAME.instance.CurrentMode.Type == GameType.Survival)
		{
			StartCoroutine(WaveProgressionRoutine());
		}
		else
		{
			Destroy(this);
		}
		
		// Adds this component to the view's observed list so that PUN calls OnPhotonSerializeView
		// on it.
		photonView.ObservedComponents.Add(this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator WaveProgressionRoutine()
	{
		// Every client starts the wave's count afresh; the master's synced count then leads it.
		m_enemiesSpawned = 0;
		// Server organizes new wave
		if (PhotonNetwork.isMasterClient)
		{
			TimeToNextWave = PhotonNetwork.time + TimeBetweenWaves;

			while (PhotonNetwork.time < TimeToNextWave)
			{
				yield return null;
			}

			// Synch the wave's start with everybody
			photonView.RPC("rpcAnnounceWave", PhotonTargets.All, string.Format("Wave {0}", CurrentWave + 1));
			WaveRemainingEnemies = GetWaveEnemyCount();
		}

		// Non-master clients never spawn; they stay in this loop until the synced m_enemiesSpawned
		// reaches the wave total.
		while (m_enemiesSpawned < GetWaveEnemyCount())
		{
			// Caps living enemies at MaxActiveMonsters plus one per other player, so a cap of 3
			// with 2 others allows 5 at once.
			if (PhotonNetwork.isMasterClient && GetActiveEnemies() < Waves[CurrentWave].MaxActiveMonsters + PhotonNetwork.otherPlayers.Length)
			{
				CreateEnemy(Waves[CurrentWave].PossibleEnemies[GetRandomEnemy()].prefab.GetComponent<CharacterAvatar>().SelectionIndex);
				m_enemiesSpawned++;
			}

			yield return null;
		}

		// Wait till the wave's cleared up
		while (WaveRemainingEnemies > 0 && GetActiveEnemies() > 0)
		{
			yield return null;
		}

		// Move to the next wave, or end the game
		CurrentWave++;
		if (CurrentWave < Waves.Length)
		{
			StartCoroutine(WaveProgressionRoutine());
		}
		else
		{
			GameManager.instance.EndMatch();
		}
	}

	int GetWaveEnemyCount()
	{
		// Truncated toward zero, and otherPlayers leaves out this client. For example, 15 enemies
		// with a multiplier of 1.5 and three others gives 15 + 4.5, so 19.
		return (int)(Waves[CurrentWave].TotalEnemies + (PhotonNetwork.otherPlayers.Length * Waves[CurrentWave].PerPlayerMultiplier));
	}

	// Weighted random selection among the wave's possible enemies
	int GetRandomEnemy()
	{
		// Draws a float between 0 and the sum of chances, then returns the first index whose
		// running sum exceeds the draw. Chances of 1 and 3 give index 0 for draws under 1 and
		// index 1 otherwise. A draw equal to the total, or all-zero chances, falls through to 0.
		float totalChance = 0;
		for(int i = 0; i < Waves[CurrentWave].PossibleEnemies.Length; i++)
		{
			totalChance += Waves[CurrentWave].PossibleEnemies[i].chance;
		}
		
		float random = Random.Range(0, totalChance);
		float addedChance = 0;
		for(int i = 0; i < Waves[CurrentWave].PossibleEnemies.Length; i++)
		{
			addedChance += Waves[CurrentWave].PossibleEnemies[i].chance;
			if(random < addedChance)
			{
				return i;
			}
		}

		return 0;
	}

	int GetActiveEnemies()
	{
		int total = 0;

		for (int i = 0; i < BotsManager.instance.AllBOTS.Count; i++)
		{
			if (BotsManager.instance.AllBOTS[i].MyTeam == Team.Enemies && BotsManager.instance.AllBOTS[i].MyHp > 0)
			{
				total++;
			}
		}

		return total;
	}

	void CreateEnemy(int type)
	{
		object[] pData = new object[3];
			pData[0] = type;
			pData[1] = 0;
			pData[2] = (int)Team.Enemies;
			
		PhotonNetwork.InstantiateSceneObject("Character Enemy", Vector3.one * 9999f, Quaternion.identity, 0, pData);
	}

	/// <summary>
	/// Runs on every client from the wave announcement and respawns only the local player, and only
	/// while someone in AllPlayers is alive.
	/// </summary>
	void RevivePlayers()
	{
		// Resurrect players who died if anybody survived
		if (GameManager.instance.GetSurvivors() > 0 && PlayerController.instance.MyHp <= 0)
		{
			PlayerController.instance.Respawn();
		}
	}

	public void OnEnemyDied(BotController Bot)
	{
		if (PhotonNetwork.isMasterClient)
		{
			WaveRemainingEnemies--;
		}
	}

	[PunRPC]
	void rpcAnnounceWave(string str)
	{
		GAME.instance.CreateBanner(GAME.instance.CurrentMode.ObjectiveBanner, str, 3);
		RevivePlayers();
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
			// The receive order below must match this send order.
			stream.SendNext(CurrentWave);
			stream.SendNext(WaveRemainingEnemies);
			stream.SendNext(TimeToNextWave);
			stream.SendNext(m_enemiesSpawned);
        }
        else
        {
			CurrentWave = (int)stream.ReceiveNext();
			WaveRemainingEnemies = (int)stream.ReceiveNext();
			TimeToNextWave = (double)stream.ReceiveNext();
			m_enemiesSpawned = (int)stream.ReceiveNext();
        }
    }

    #region NetworkMessages
    public void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if (!PhotonNetwork.isMasterClient)
			return;

		if (!player.IsMasterClient)
		{
			WaveRemainingEnemies++;
		}
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if (!PhotonNetwork.isMasterClient)
			return;
	}
    #endregion

}
