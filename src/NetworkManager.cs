using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class NetworkManager 
	: MonoBehaviour
{
	/// <summary>
	/// Room property key that holds the game type as an int index into GAME.instance.GameModes.
	/// </summary>
	const string KeyGameType = "key_gt";

	bool m_waitingForTimeSynch;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The master publishes the game type once the server time is known.
		if (m_waitingForTimeSynch)
			StartRoundNow();
	}

	/// <summary>
	/// Only the master calls this. If the server time is not known yet, it sets
	/// m_waitingForTimeSynch and returns without publishing the game type.
	/// </summary>
	void StartRoundNow()
	{
		// Photon should set this automatically, but we want to make sure we don't start the game without a server timestamp
		if (PhotonNetwork.time < 0.0001)
		{
			m_waitingForTimeSynch = true;
			return;
		}

		m_waitingForTimeSynch = false;

		ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
		props[KeyGameType] = GAME.instance.CurrentMode.SelectionIndex;

		// Push it
		PhotonNetwork.room.SetCustomProperties(props);
	}

	public void OnJoinedRoom()
	{
		// If we connect, the master client starts the match now
		if (PhotonNetwork.isMasterClient)
		{
			StartRoundNow();
		}
	}

	public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		// Game type has changed
		if (propertiesThatChanged.ContainsKey(KeyGameType))
		{
			object gameType = propertiesThatChanged[KeyGameType];
			// Anything other than an int is ignored, so a malformed property cannot throw here.
			if (!(gameType is int))
				return;

			int index = (int)gameType;
			// Indices outside GameModes are ignored.
			if (!IsValidIndex(GAME.instance.GameModes, index))
				return;

			GAME.instance.SetGameMode(GAME.instance.GameModes[index].Type);
		}
	}

	private static bool IsValidIndex(ICollection items, int index)
	{
		return items != null && index >= 0 && index < items.Count;
	}
	
	// This could happen in the middle of a match so we go back to the menu
	public virtual void OnDisconnectedFromPhoton() 
	{
        SceneManager.LoadScene("MainMenu");
	}
}
