/*
 * Runs the local side of a networked match and exposes scene references through the static
 * instance. Awake publishes globals, collects Respawn-tagged spots and starts a coroutine that
 * network-instantiates the local player far off-map, and GetSpawn later places that player. Each
 * frame Update checks the kill goal, and a once-a-second timer can hand the master role away when
 * ping stays high. AllPlayers is the shared roster read by spawning, the victory check and
 * SurvivalManager's revival. EndMatch acts only on the master, which sends rpcMatchEnd to every
 * client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Controls game objectives and has references to key game elements.
/// </summary>
public class GameManager 
	: Photon.MonoBehaviour 
{
	public static int respawnDelay = 4;
	public static GameManager instance;

	public GameObject prefPauseUi;
	public GameObject[] SpawnSpots;
	public Damageable LocalPlayer;
	public LayerMask AiSightMask;
	public LayerMask MaskPlayers;
	public LayerMask Mask_AI_potentialTargets;
	public touchButtons TOUCHbuttons;
	public int m_MaxPing = 450;
	public int m_MaxInstabilityTime = 10;
	public FadeTo[] HitDirIndicators;
	public Text CurrentTargetName;
	public GameObject[] PickupWeapons;
	public int Coins_fromKills;
	public int Coins_pickedUp;
	public int Coins_fromBonus;
	public int Coins_Total;
	public GameObject UIOBJ_GotoRoster;
	public Image crosshair;
	public static Image hud_crosshair;

	public List<Character> AllPlayers = new List<Character>();

	public MoveTo anm_leader;
	public Image UIL_LeaderTexture;
	public Text UIL_LeaderScore;
	private Damageable stamp_lastLeader;

	public GameObject AimAssistHelper_Normal;

	public ScaleTo anm_scale_heal;
	public FadeTo anm_fade_heal;

	public GameObject hud_obj_hitmarker;

	public AudioSource music_player;
	public static List<pickupScript> AllPickups = new List<pickupScript>();
	public AudioClip uiSfx_hitmarker;
	public AudioClip uiSfx_coins;
	public AudioClip uiSfx_gotWeap;
	public AudioClip uiSfx_hitmarker_bat;

	public Text LoadingDots;

	private bool WonMatch;

	public float MatchTime;
	int m_nextSpawnIndex;
	double m_timeAsMaster;
	int m_masterStabilityBalance;

	void Awake()
	{
		instance = this;

		GlobalVals.MaskPlayers = MaskPlayers;
		hud_crosshair = crosshair;

		GlobalVals.game_lookSensitivity = PlayerPrefs.GetFloat("game_lookSensitivity", .5f);

		if (ModeManager.currentGameMode == null)
		{
			ModeManager.currentGameMode = new GameMode();
		}

        // All spawnspots in scene
        SpawnSpots = GameObject.FindGameObjectsWithTag("Respawn");

        // This is only really needed for master but we do it here since it's not synced between network changes
        m_nextSpawnIndex = Random.Range(0, SpawnSpots.Length);

		StartCoroutine(initiate());

		if(LoadScreen.instance)
			LoadScreen.instance.Hide();
	}

	void Start()
	{
		GlobalVals.Stat_TotalMPKills = PlayerPrefs.GetInt("GlobalVals.Stat_TotalMPKills", 0);

		// The first stability check runs at once, then one runs every second, and each call is one
		// step of the balance.
		InvokeRepeating("NetworkStabilityUpdate", 0,1);
	}

	void OnLevelWasLoaded()
	{
		// AllPickups is static and outlives the scene, so it is emptied on each level load.
		AllPickups.Clear();

		Resources.UnloadUnusedAssets();

        if (GlobalVals.game_graphicMode == GraphicsMode.Medium)
        {
            RenderSettings.fog = false;
        }
    }

	void Update()
	{
		CheckVictoryConditions();

		this.MatchTime += Time.deltaTime;

		// m_timeAsMaster counts only frames spent as master and is never reset here;
		// NetworkStabilityUpdate waits until it passes 5 seconds.
		if(PhotonNetwork.isMasterClient)
		{
			m_timeAsMaster += Time.deltaTime;
		}
    }

	void OnApplicationPause(bool paused)
	{

	}

    void OnApplicationFocus(bool focused)
    {
        if (Application.isEditor)
            return;

        // Only during play does the master, with others present, pass the role to the next player,
        // and it does so on both focus loss and gain.
        if (GAME.instance.CurrentState == GameState.Playing)
        {
            // Hand the host role to another player before focus changes
            if (PhotonNetwork.isMasterClient && PhotonNetwork.otherPlayers.Length > 0)
            {
                PhotonNetwork.SetMasterClient(PhotonNetwork.masterClient.GetNext());
                PhotonNetwork.SendOutgoingCommands();
            }

            // Losing focus quits the match unless an interstitial ad is showing; regaining focus
            // while disconnected does the same.
            if (focused == false)
            {
                if (SE_Monetization_Ads.instance.m_IsInterstitialShowing == true)
                    return;

                GAME.instance.QuitDueToInactivity();
            }
            else
            {
                if (PhotonNetwork.connected == false)
                {
                    if (SE_Monetization_Ads.instance.m_IsInterstitialShowing == true)
                        return;

                    GAME.instance.QuitDueToInactivity();
                }
            }
        }
    }

	void NetworkStabilityUpdate()
	{
		int ping = PhotonNetwork.GetPing();

		// Each second above m_MaxPing adds 1 and each other second subtracts 1, clamped to
		// 0..m_MaxInstabilityTime; reaching the cap passes the role to the next player. With the
		// default cap of 10, ten high-ping seconds in a row from 0 trigger a switch, while 7 high
		// and 3 low seconds leave a balance of 4.
		if(PhotonNetwork.isMasterClient && PhotonNetwork.playerList.Length > 1 && m_timeAsMaster > 5)
		{
			if(ping > m_MaxPing)
			{
				m_masterStabilityBalance++;
			}
			else
			{
				m_masterStabilityBalance--;
			}

			m_masterStabilityBalance = Mathf.Clamp(m_masterStabilityBalance, 0, m_MaxInstabilityTime);

			if(m_masterStabilityBalance >= m_MaxInstabilityTime)
			{
				// Called directly, not as an RPC, so only this client asks for the switch.
				rpcSwitchMasterClient();
			}
		}
	}

	public int GetSurvivors()
	{
		int total = 0;
		
		for (int i = 0; i < GameManager.instance.AllPlayers.Count; i++)
		{
			if (GameManager.instance.AllPlayers[i].MyHp > 0)
				total++;
		}
		
		return total;
    }

    #region MatchOutcomes

    /// <summary>
    /// Any one player reaching GoalScore in a Kills mode calls EndMatch, which only the master acts
    /// on. The check repeats every frame while the state stays Playing.
    /// </summary>
    void CheckVictoryConditions()
    {
        if (GAME.instance.CurrentState == GameState.Playing)
        {
            for (int i = 0; i < AllPlayers.Count; i++)
            {

                if (GAME.instance.CurrentMode.VictoryCondition == eVictoryCondition.Kills &&
                    AllPlayers[i].mKills >= GAME.instance.CurrentMode.GoalScore)
                {
                    EndMatch();
                    break;
                }

            }
        }
    }
    #endregion

    private IEnumerator initiate()
	{
		// Yields until the end of this frame, so the player is created after this frame's Start
		// and Update calls.
		yield return new WaitForEndOfFrame();

		object[] pData = new object[3];
			pData[0] = PlayerPrefs.GetInt("CurrChar", 0);
			pData[1] = PlayerPrefs.GetInt("CurrWeap", 0);
			pData[2] = (int)Team.Players;

		// Spawned far off-map; the real position is set later through GetSpawn. pData carries
		// character, weapon and the players' team to the prefab.
		PhotonNetwork.Instantiate("Character Player", Vector3.one * 9999f, Quaternion.identity, 0, pData);

        // Remove the loaded menu screen
        Destroy(GlobalVals.LoadScreenOBJ_active);
    }

	public void Goto_RosterMenu()
	{
		StartCoroutine(LoadRosterMenu());
	}

#region Load and Spawn
	IEnumerator LoadRosterMenu()
	{
		Time.timeScale = 1;
		LoadScreen.instance.Show();

		while(LoadScreen.instance.transitioning == true)
			yield return null;

		Application.LoadLevel("MainMenu");

		// GotoRoster is static and survives the scene load. menuMain.ShowMainButtons reads it and
		// opens the character page only when the player was not in a room.
		if (PhotonNetwork.inRoom == false)
		{
			GlobalVals.GotoRoster = true;
		}
		else
		{
			GlobalVals.GotoRoster = false;
		}
	}

	public void TogglePause()
	{
		GAME.instance.TogglePause();
	}

	/// <summary>
	/// Picks a random spot with no living player other than t within 10 units. If
	/// none is free, it uses m_nextSpawnIndex. It then adds up to 1 unit of horizontal jitter.
	/// </summary>
	public void GetSpawn(Transform t)
	{
		// gets a random spawn spot in the array if its not occupied
		List<Transform> FoundSpawn=new List<Transform>();
		
		// Fallback used when every spot is blocked. It needs at least one Respawn-tagged object,
		// because reading an empty array throws here.
		Transform SelectedSpawn = SpawnSpots[m_nextSpawnIndex].transform;

		for (int i = 0; i < SpawnSpots.Length; i++)
		{
			bool spotClear=true;

			for (int o = 0; o < AllPlayers.Count; o++)
			{

				// The player being placed and dead players never block a spot.
				if (AllPlayers[o].MyTransform == t || AllPlayers[o].MyHp <= 0) continue;

				if (TOOLS.Distance(SpawnSpots[i].transform.position,AllPlayers[o].MyTransform.position) < 10 )
					{
					spotClear=false;
				}
			}
			
			if (spotClear==true)
			{
				FoundSpawn.Add(SpawnSpots[i].transform);
			}
		}

		if (FoundSpawn.Count > 0)
		{
			// With four spots and only spot 2 blocked, one of 0, 1 and 3 is picked; if that is 3,
			// the index becomes 3, and the step below wraps it to 0.
			SelectedSpawn = FoundSpawn[ Random.Range(0, FoundSpawn.Count) ];
            // We can't store next spawn if we pick from only the found ones
            m_nextSpawnIndex = System.Array.IndexOf(SpawnSpots, SelectedSpawn.gameObject);     // Find where this was in the list
        }
        else
        {
			Debug.Log("no clear spawns found");
		}
		
		t.position = (SelectedSpawn.position + new Vector3(Random.Range(-1f,1f) , 0 , Random.Range(-1f,1f)));
		t.rotation = SelectedSpawn.rotation;

        // Go next in the list of spots no matter where we picked
        m_nextSpawnIndex++;
        // Wrapping keeps the fallback index inside the array for the next call.
        if(m_nextSpawnIndex >= SpawnSpots.Length)
        {
            m_nextSpawnIndex = 0;
        }
	}
#endregion
#region GUIUpdate
	public void OnHitMarker()
	{
        // Make sure it pops up by opposing
        hud_obj_hitmarker.SetActive(false);
        hud_obj_hitmarker.SetActive(true);

		AudioSource.PlayClipAtPoint ( uiSfx_hitmarker , GlobalVals.CamTrans.position);
	}

	public void OnGotHealth()
	{
		anm_scale_heal.enabled = true;
		anm_fade_heal.Play();
	}

	public void OnGotWeapon()
	{
		AudioSource.PlayClipAtPoint ( uiSfx_gotWeap , GlobalVals.CamTrans.position);
	}

#endregion
#region Matches
	public void EndMatch()
	{
		// Calls from other clients do nothing, because only the master broadcasts the end.
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("rpcMatchEnd", PhotonTargets.All);
		}
	}

    [PunRPC]
    void rpcSwitchMasterClient()
    {
        PhotonNetwork.SetMasterClient(PhotonNetwork.masterClient.GetNext());
    }

    [PunRPC]
	private void rpcMatchEnd()
	{
        // Every client runs this, the sender included. DeathMatch then shows the victory banner
        // and any summary overlay, while Survival adds nothing more.
        TOOLS.CallMethodOnAll("OnMatchEnd");

        switch (GAME.instance.CurrentMode.Type)
		{
			case GameType.DeathMatch:
				GAME.instance.CreateBanner(GAME.instance.CurrentMode.VictoryBanner, string.Empty, 3);

				if (GAME.instance.CurrentMode.SummaryOverlay)
				{
					Instantiate(GAME.instance.CurrentMode.SummaryOverlay);
				}

				break;

			case GameType.Survival:
				break;
		}
	}
#endregion

#region NetworkDisconnects

	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if (GAME.instance.CurrentState == GameState.End || PhotonNetwork.connected == false)
			return;

		// Clear out players whose photonviews are no longer valid
		for (int i = 0; i < AllPlayers.Count; i++)
		{
			// Removes entries whose owner has left or whose object is gone; i-- revisits the slot
			// that the next entry shifted into.
			if (AllPlayers[i].photonView.owner == null || AllPlayers[i].gameObject == null)
			{
				AllPlayers.Remove(AllPlayers[i]);
				i--;
			}

		}
	}
	#endregion
}
