/*
 * Game controller that persists across scene loads. It owns the game modes and maps, the selected
 * mode and map that networking and audio read, the pause and cursor state, and the coin and
 * tutorial flags kept in PlayerPrefs. A menu picks a mode with SetGameMode and a map with SetMap
 * before Play or JoinOrCreateMatch hands off to NETWORK, which builds room properties from
 * CurrentMode and CurrentMap. Each scene load sets CurrentState to Menu for "MainMenu"; any other
 * scene sets Playing and spawns the match overlays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public enum GameState
{
    Menu,
    Playing,
    End
}

[System.Serializable]
public class Map
{
    public string Name;
    public Sprite Preview;
    public int Cost;
    public string sceneName;
    /// <summary>
    /// Upper bound on room size; GetMaxPlayers uses the smaller of this value and the mode's
    /// PlayerCap.
    /// </summary>
    public byte MaxPlayers = 6;
}

[System.Serializable]
public class GameMode
{
    public string Name;
    public GameType Type;

    public eVictoryCondition VictoryCondition;
    public int GoalScore = 20;
    public int Difficulty = 2;

    public bool TeamPlay;
    public bool FriendlyFire;
    public bool AutoRespawn = true;
    public float RespawnTime = 3f;
    public byte PlayerCap = 10;
    public string ConditionMessage = "Get 20 kills to win!";
    public GameObject ModeSpecificOverlay;
    public GameObject ObjectiveBanner;
    public GameObject VictoryBanner;
    public GameObject FailedBanner;
    public GameObject SummaryOverlay;

    public AudioClip SoundTrack;

    /// <summary>
    /// Set in Awake to the mode's position in GameModes. It identifies the mode in room properties
    /// and in GetGameMode.
    /// </summary>
    [HideInInspector]
    public int SelectionIndex;
}

public class GAME : Photon.MonoBehaviour {
    public static GAME instance;
    public static bool IsQuitting = false;

    [Header("Cheats")]
    public bool ProductionMode;
    public bool UnlockAll;
    public bool PlaySolo;
    /// <summary>
    /// When set, Start overwrites the saved coin count with 100000.
    /// </summary>
    public bool Free100k;

    // MATCH SPECIFIC
    [Header("Game")]
    public List<GameMode> GameModes = new List<GameMode>();
    public List<Map> Maps = new List<Map>();


    [Header("Platform")]
    public GameObject mMobileControls;
    public Map TutorialMap;

    [Header("References")]
    public GameObject uiPause;
    public GameObject m_UiPopup;

    // not to be changed by anyone
    public string GameName = "LotsOfLead";
    public string GameVersion = "v1";
    [Header("System - DO NOT CHANGE!")]
    public bool ChatActive = false;

    public GameState CurrentState = GameState.Menu;

    public Character SpectatedCharacter;

    /// <summary>
    /// Recomputed every frame in Update: false while paused or while chat is active.
    /// </summary>
    public bool AllowInput {
        get {
            return m_allowInput;
        }
        private set {
            m_allowInput = value;
        }
    }

    public GameMode CurrentMode {
        get {
            return m_currentMode;
        }
        private set {
            m_currentMode = value;
        }
    }

    public Map CurrentMap {
        get {
            return m_currentMap;
        }
        private set {
            m_currentMap = value;
        }
    }

    public GameObject[] Enemies {
        get {
            return m_loadedEnemies;
        }
        private set {
            m_loadedEnemies = value;
        }
    }

    bool IsPaused = false;
    bool m_allowInput = false;
    GameMode m_currentMode;
    Map m_currentMap;
    GameObject[] m_loadedEnemies;

    void Awake() {

        // singleton which exists between scenes
        if( instance == null ) {
            instance = this;
            // The first instance survives scene loads. Any later copy destroys itself and returns
            // before touching shared state.
            GameObject.DontDestroyOnLoad( this.gameObject );
        } else {
            GameObject.Destroy( this.gameObject );
            return;
        }

        // defaults!
        CurrentState = GameState.Menu;

        // Indices follow list order in the inspector, so reordering GameModes changes the values
        // written into rooms.
        for ( int i = 0; i < GameModes.Count; i++ ) {
            GameModes[ i ].SelectionIndex = i;
        }

        // loads up all enemy types
        Enemies = Resources.LoadAll<GameObject>( "Enemies" );
        // Writes each index onto the loaded prefab assets, so every enemy prefab carries its own
        // position in Enemies.
        for (int i = 0; i < Enemies.Length; i++) {
            Enemies[ i ].GetComponent<CharacterAvatar>().SelectionIndex = i;
        }
    }

    private void Start() {
        SceneManager.sceneLoaded += OnSceneLoaded;

        if ( Free100k ) {
			PlayerPrefs.SetInt( "coins", 100000 );
		}
    }

    void Update() {
        AllowInput = ( !IsPaused && !ChatActive );

		// P and L are ignored while chat is active, so typing does not toggle pause or the cursor.
		if (!ChatActive) {
			if (Input.GetKeyDown(KeyCode.P)) {
				TogglePause();
			}
            if (Input.GetKeyDown(KeyCode.L)) {
                if (Cursor.visible) {
                    HideMouse();
                } else {
                    ShowMouse();
                }
            } 
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        if (scene.name == "MainMenu") {
            CurrentState = GameState.Menu;
        } else {
            CurrentState = GameState.Playing;
            OnEnteredMatch();
        }
    }

    // Button Functions
    // ----------------------------------

	public void Play () {
        PhotonNetwork.offlineMode = false;
        NETWORK.instance.Connect();
	}

    public bool IsTutorialComplete() {
        return PlayerPrefs.GetInt("tutComplete", 0) == 1;
    }

    public void CompleteTutorial () {
        PlayerPrefs.SetInt("tutComplete", 1);
        ScreenIntermission.instance.Show("Returning home");
        PhotonNetwork.Disconnect();
        LoadScene("MainMenu");
    }

    public void SetGameMode(GameType type) {
        // List.Find returns the first mode of that type, or null when none matches.
        CurrentMode = GameModes.Find((GameMode obj) => {
            return obj.Type == type;
        });

        Debug.Log(CurrentMode.Type);
    }

    public GameMode GetGameMode( int index ) {
        return GameModes.Find( ( GameMode obj ) => {
            return obj.SelectionIndex == index;
        });
    }

    public void SetMap( Map map ) {
        CurrentMap = map;
    }

    public byte GetMaxPlayers() {

        // is limited by the map
        byte maxPlayers = CurrentMap.MaxPlayers;
        // Example: a map allowing 6 and a mode capped at 10 give 6; with ProductionMode on, this
        // becomes 12.
        if (maxPlayers > CurrentMode.PlayerCap) {
            maxPlayers = CurrentMode.PlayerCap;
        }

        // applies cheat
        if (ProductionMode) maxPlayers *= 2; 

        return maxPlayers;
    }

    public void JoinOrCreateMatch () {
        NETWORK.instance.JoinRandom();    
    }

    public void LoadScene (string sceneName) {
        SceneManager.LoadScene(sceneName);
    }




    public void TogglePause () {
        if ( IsPaused ) UnpauseGame();
        else PauseGame();
    }

    public void PauseGame () {
        Instantiate(uiPause, Vector3.zero, Quaternion.identity);
        // Time is frozen only when not connected to Photon, so an online match keeps running
        // behind the pause menu.
        if (!PhotonNetwork.connected) {
            Time.timeScale = 0;
        }
        IsPaused = true;
        ShowMouse();
    }

    public void UnpauseGame () {
        // Relies on MenuPaused.instance existing, so this call should follow a PauseGame.
        Destroy(MenuPaused.instance.gameObject);
        // Only restores a time scale that was set to zero.
        if (Time.timeScale == 0) {
            Time.timeScale = 1;
        }
        IsPaused = false;
        HideMouse();
    }

    public void QuitGame () {
        // Shows the intermission screen, disconnects and loads "MainMenu"; that scene load sets
        // the state back to Menu through OnSceneLoaded.
        IsQuitting = true;
        ScreenIntermission.instance.Show("Returning home");
        PhotonNetwork.Disconnect();
        LoadScene("MainMenu");
    }

    public void QuitDueToInactivity () {
        ShowPopup("SORRY!", "You were removed from the match due to inactivity.");
        ScreenIntermission.instance.Show("Returning home.");
        PhotonNetwork.Disconnect();
        LoadScene("MainMenu");
    }

    public void AddCoins(int count) {
        // Reads, adds to and writes back the "coins" key; a negative count subtracts coins.
        int coins = PlayerPrefs.GetInt("coins", 0);
        coins += count;
        PlayerPrefs.SetInt("coins", coins);
    }

    public void CreateBanner(GameObject go, string str, float lifetime = 5.0f) {
        GameObject banner = Instantiate(go);
        // The prefab passed in must carry a BannerOverlay component.
        banner.GetComponent<BannerOverlay>().Setup(str, lifetime);
        Debug.Log(banner);
    }

    public void HideMouse() {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public void ShowMouse() {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void ShowPopup(string title, string desc) {
        GameObject popup = Instantiate(m_UiPopup);
        popup.GetComponent<SE_UI_Popup>().Show(title, desc);
    }

    void OnLoggedIn() {

    }

    public void StartTutorial() {
        // The tutorial creates a Solo-mode room on TutorialMap directly, skipping the random-join
        // attempt that normal matches use.
        SetGameMode( GameType.Solo );
        SetMap( TutorialMap );
        NETWORK.instance.CreateRoom();
    }




    void OnEnteredMatch() {
        // Called from OnSceneLoaded for every non-menu scene; clears any pause left over from the
        // previous match.
        IsPaused = false;

        // spawn controls
        if (CurrentMode.ModeSpecificOverlay) Instantiate( CurrentMode.ModeSpecificOverlay );
        // Spawned on every platform, not only on mobile.
        Instantiate( mMobileControls );
    }

    // -------------------------------------------
    // PUN.COM LOBBY SETUP
    // -------------------------------------------

    public virtual void OnFailedToConnectToPhoton( DisconnectCause cause ) {
        Debug.LogError( "Cause: " + cause );
    }

    public void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running. For reference, all callbacks are listed in enum: PhotonNetworkingMessage");
    }

    public void OnMatchEnd() {
        CurrentState = GameState.End;
        ShowMouse();
    }
}
