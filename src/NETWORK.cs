/*
 * Handles Photon matchmaking. Connect goes online or offline depending on LAN reachability; once
 * in the lobby, the player is sent to mode selection or to the tutorial. JoinRandom looks for a
 * room whose custom properties match the current mode index and map scene. If that fails,
 * OnPhotonRandomJoinFailed creates such a room. After joining, only the master client loads the
 * map scene, and with automaticallySyncScene set the other clients follow that load. A connection
 * failure shows a popup and returns the player to "MainMenu".
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;


public class NETWORK : Photon.MonoBehaviour {
    public static NETWORK instance;

    public bool OfflineMode = false;

    /// <summary>
    /// Short keys for the mode index and the map scene name in room properties. CreateRoom and
    /// JoinRandom must use the same keys for matching to work.
    /// </summary>
    private string m_keyGameType = "gt";
    private string m_keyMap = "mp";

    public string KeyGameType {
        get {
            return m_keyGameType;
        }
    }

    public string KeyMap {
        get {
            return m_keyMap;
        }
    }

    public float m_BackgroundTimeout = 60.0f;

    void Awake () {
        instance = this;
        PhotonNetwork.offlineMode = OfflineMode;
        // Joining the lobby automatically after connecting is what leads to OnJoinedLobby.
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.automaticallySyncScene = true;
        PhotonNetwork.BackgroundTimeout = m_BackgroundTimeout;
    }

    void Start () {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Update () {
        // Skipped when the menu has no status label assigned.
        if ( MenuManager.instance.uiOnlineState ) {
            MenuManager.instance.uiOnlineState.text = ( Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ) ? "Multiplayer on" : "Multiplayer off";
        }
    }

    private void OnSceneLoaded( Scene scene, LoadSceneMode mode ) {
        ScreenIntermission.instance.Hide();
    }

    // CONNECTION ------------------------------------------
    public void Connect () {
        // Only local-area network reachability counts as online; mobile data forces offline mode.
        if ( Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ) {
            PhotonNetwork.offlineMode = false;
        } else {
            PhotonNetwork.offlineMode = true;
        }

        if ( !PhotonNetwork.connected ) {
            Debug.Log( "ConnectUsingSettings()" );
            ScreenIntermission.instance.Show( "Connecting" );
            PhotonNetwork.ConnectUsingSettings( GAME.instance.GameVersion );
        }

        // Offline mode does not wait for OnJoinedLobby and opens mode selection at once.
        if ( PhotonNetwork.offlineMode ) {
            MenuManager.instance.ShowModeSelection();
        }

        // delayed connection, we need to wait for callback: OnJoinedLobby() 
    }

    public void CreateRoom() {
        ExitGames.Client.Photon.Hashtable myRoomProperties = new ExitGames.Client.Photon.Hashtable();
        myRoomProperties.Add( KeyGameType, GAME.instance.CurrentMode.SelectionIndex );
        myRoomProperties.Add( KeyMap, GAME.instance.CurrentMap.sceneName );

        RoomOptions option = new RoomOptions();
        option.MaxPlayers = GAME.instance.GetMaxPlayers();
        option.CustomRoomProperties = myRoomProperties;
        // Listing the keys here exposes them in the lobby, which is what lets JoinRandomRoom
        // filter on them.
        option.CustomRoomPropertiesForLobby = new string[]{ KeyGameType, KeyMap };

        // A null room name lets the Photon server assign one.
        PhotonNetwork.CreateRoom( null, option, null );

        Debug.Log( "JoinRandomFailed -> CreateRoom" );
        ScreenIntermission.instance.Show( "Starting your match" );
    }


    public void JoinRandom () {

        // setup player name
        PhotonNetwork.playerName = PlayerPrefs.GetString("uName");

        ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        expectedCustomRoomProperties.Add( KeyGameType, GAME.instance.CurrentMode.SelectionIndex );
        expectedCustomRoomProperties.Add( KeyMap, GAME.instance.CurrentMap.sceneName );

        // A room matches only when both the mode index and the map scene name are equal and its
        // size limit equals GetMaxPlayers.
        PhotonNetwork.JoinRandomRoom( expectedCustomRoomProperties, GAME.instance.GetMaxPlayers() );
        Debug.Log( string.Format( "searching for mode:{0} on {1}", GAME.instance.CurrentMode.SelectionIndex, GAME.instance.CurrentMap.Name ) );
        ScreenIntermission.instance.Show( "Searching for a match" );
    }

    public void OnJoinedRoom() {

        // only load scene for masterclient 
        if ( PhotonNetwork.isMasterClient ) {
            // Non-master clients receive the scene through automaticallySyncScene instead.
            ScreenIntermission.instance.Show( "Joining match" );
            GAME.instance.LoadScene( GAME.instance.CurrentMap.sceneName );
        }
        
        Debug.Log( "OnJoinedRoom()" );
    }

    public void OnConnectedToPhoton() {
        Debug.Log( "OnConnectedToPhoton()" );
    }

    public void OnJoinedLobby() {
        Debug.Log( "OnJoinedLobby" );

        // New players get the tutorial first; IsTutorialComplete reads the "tutComplete" flag.
        if ( GAME.instance.IsTutorialComplete() ) {
            MenuManager.instance.ShowModeSelection();
        } else {
            GAME.instance.StartTutorial();    
        }
    }

    public void OnFailedToConnectToPhoton() {
        Debug.Log( "OnFailedToConnectToPhoton" );
        ScreenIntermission.instance.Hide();
    }

    // CALLBACKS ---------------------------------------------------

    public virtual void OnPhotonRandomJoinFailed() {
        // No open room matched, so this client creates one with the same properties and becomes
        // its master; OnJoinedRoom then loads the map.
        CreateRoom();
    }

    public void OnDisconnectedFromPhoton ()
    {
        Debug.Log( "OnDisconnectedFromPhoton ()" );
    }

    public void OnConnectionFail() {
        GAME.instance.ShowPopup("WHOOPS!", "Your connection failed.\nCheck your internet connection.");
        // Outside the main menu the player is sent home; in the menu only the popup appears.
        if ( Application.isPlaying ) {
            if ( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu" ) {
                ScreenIntermission.instance.Show( "Returning home." );
                GAME.instance.LoadScene( "MainMenu" );
            }
        }
    }

    public void OnMatchEnd() {
        PhotonNetwork.Disconnect();
    }
}
