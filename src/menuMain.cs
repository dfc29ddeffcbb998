/*
 * Controls the main-menu scene through the static instance. Pages and props are switched with
 * SetActive, and MoveTo, RotateTo and AlphaTo animations are played or rewound around them. Start
 * hides the load screen, shows the main buttons a frame later and reads saved options.
 * CloseMainMenu and OpenMainMenu work as a pair to hide and restore the top-level buttons. The
 * static GotoRoster flag, set before this scene loads, makes the menu open the character page
 * once. Update keeps the coin label in step with PlayerPrefs every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;



public class menuMain : MonoBehaviour
{
    public static menuMain instance;

    // Every reference inside gets to be public. Don't over-assume what will be shared.
    // Keeping the number of distrinct scripts down is more important than the cold ubiquity of public statics.

    // Objects
    public weaponMenu shopWeapons;
    public ModeManager modeManager;
    public popup_reward menObj_rewardCoins;
    public GameObject menObj_logo;
    public GameObject menObj_character;
    public GameObject menObj_GeneralButtons;

    // Pages
    public GameObject menPage_MainMenu;
    public GameObject menPage_Challenges;
    public GameObject menPage_CharSelect;
    public GameObject menPage_CustomMatch;
    public GameObject menPage_MapSelection;
    public GameObject menPage_Weapons;
    public GameObject menPage_Shop;
    public GameObject menPage_Options;

    // Transitions
    public MoveTo[] anm_moveTo;
    public MoveTo[] anm_moveTo_general;
    public RotateTo anm_rotateTo;
    public AlphaTo anm_alphaTo_customMenu;

    // Stats
    public Text inf_coins;
    public screenWait FakeMP_Searching;

    // Stuff
    public GameObject button_freeCoins_watchVid;
    public GameObject SupportSystems;

    public GameObject[] AllCombatants; public static GameObject[] GlobalCombatants;


    void Awake()
    {
        
    }

	IEnumerator Start()
    {
        // instance is set in Start rather than Awake, so scripts that read it earlier see null.
        instance = this;

        GlobalCombatants = AllCombatants;

		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;

		SetGraphicsQuality();

		#region Load Hiding
		customDebugger.Log("disabling loading screeen...");
		LoadScreen.instance.Hide();

		customDebugger.Log("passed load screen...");

		yield return null;

		customDebugger.Log("attempting to show menu buttons...");
		StartCoroutine("ShowMainButtons");
		#endregion

		#region Asset Unloading
		Resources.UnloadUnusedAssets();
		#endregion

		#region Player Options
		GlobalVals.game_musicVolume = PlayerPrefs.GetFloat("game_musicVolume", 0.5f);
		GlobalVals.game_lookSensitivity = PlayerPrefs.GetFloat("game_lookSensitivity", 0.5f);
		// Keys that were never saved read as 0, which is the first value of each enum.
		GlobalVals.game_controlMode = (ControlMode)PlayerPrefs.GetInt("game_controlMode");
        GlobalVals.game_graphicMode = (GraphicsMode)PlayerPrefs.GetInt("game_graphicMode");
        #endregion

        customDebugger.Log("finished menu initialization...");

		// Start finishes only once an FBmanager instance exists; nothing runs after this.
		yield return new WaitUntil(() => FBmanager.instance != null);
	}

	public void SetGraphicsQuality()
	{
        // The quality tiers apply only on Android; on other platforms the settings are left as
        // they are.
        if (Application.platform != RuntimePlatform.Android) return;

        // graphicsMemorySize is in megabytes. For example, 4 cores with 384 MB fall in the middle
        // tier: 60 fps and 2x antialiasing. One core, or under 256 MB, gives no antialiasing at 30
        // fps.
        int gpu = SystemInfo.graphicsMemorySize;
		int cpu = SystemInfo.processorCount;
		
		// Lower end
		if(cpu < 2 || gpu < 256)
		{
			QualitySettings.antiAliasing = 0;
			Application.targetFrameRate = 30;
		}
		else
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
			Application.targetFrameRate = 60;
			
			// Higher end
			if(gpu >= 512)
			{
				QualitySettings.antiAliasing = 4;
			}
			else //Below 512 MB of VRAM
			{
				QualitySettings.antiAliasing = 2;
			}
		}
	}

	public void OpenEveryplay()
	{
	}

	public void OnGotCoins(int amnt)
    {
        GAME.instance.AddCoins(amnt);

		// The character stays hidden while the reward popup is open; CloseReward shows it again.
		menObj_character.SetActive(false);
		menObj_rewardCoins._strAmount.text="Received "+"<color=yellow>"+ amnt +"</color>"+  " coins!";
		menObj_rewardCoins.gameObject.SetActive(true);
	}

	public void CloseReward(GameObject reward)
	{
		menObj_character.SetActive(true);
		reward.SetActive(false);
	}



	public void OnAdWatched()
	{

		// '' This is a reward for vids
		int reward = 10;

		// A rewarded video pays 30 coins, and any other ad pays 10.
		if (UnityAdsOnLoad.instance.RewardedVideo)
		{
			reward = 30;
		}

		OnGotCoins(reward);
	}

	#region Menu Changers
	public void StartGame()
	{

	}

	public IEnumerator LoadLevel(string Level)
	{
		LoadScreen.instance.Show();

        while (LoadScreen.instance.transitioning == true)
            yield return null;

		Application.LoadLevel(Level);	
	}

	public void CloseMainMenu()
	{
		menObj_character.SetActive(false);
		menObj_logo.SetActive(false);

		// Puts each button animation back at its start so that ShowMainButtons can play it again.
		for (int i = 0; i < anm_moveTo.Length; i++) 
		{
			anm_moveTo[i].RewindToBeginning();
		}
	}

	public void OpenMainMenu()
	{
		menObj_character.SetActive(true);
		StartCoroutine("ShowMainButtons");
	}

	public IEnumerator ShowMainButtons()
	{
		yield return null;

		menObj_logo.SetActive(true);

		menObj_GeneralButtons.SetActive(true); // '' Set this active chilld

		for (int i = 0; i < anm_moveTo.Length; i++)
		{
			// Each button object is activated before its Move coroutine starts, because a
			// coroutine cannot start on an inactive object.
			anm_moveTo[i].gameObject.SetActive(true); // '' Set this active parent  
			anm_moveTo[i].StartCoroutine("Move");
		}

		// A Roster press in a match outside a room asked for the roster: it opens once the menu is up.
		if (GlobalVals.GotoRoster)
		{
			// Clearing the flag before opening makes the roster open only once per load.
			GlobalVals.GotoRoster = false;
			Goto_CharSelect();
		}
	}
	#region Specific Button Callers
	public void Goto_Challenges()
	{
		CloseMainMenu();
		menPage_Challenges.SetActive(true);
	}

	#region Roster
	public void Goto_CharSelect()
	{
		CloseMainMenu();
		anm_rotateTo.Play();

		// Close challenges
		menPage_Challenges.SetActive(false);

		// CloseMainMenu hid the character, so it is shown again here together with the roster
		// page.
		menObj_character.SetActive(true);
		menPage_CharSelect.SetActive(true);
	}
	#endregion

	// '' This is called from close buttons and assigned to child buttons in ui; closes the given page
	public void Goto_MainMenu(GameObject Obj)
	{
		OpenMainMenu();
		anm_rotateTo.RewindToBeginning();
		Obj.SetActive(false);
	}

	public void CloseRoster()
	{
		menPage_CharSelect.SetActive(false);

        // '' This is a reasonable place to unload unused assets
		Resources.UnloadUnusedAssets();
	}
	public void Goto_LastMenu(GameObject Obj)
	{
		// Same steps as Goto_MainMenu.
		OpenMainMenu();
		anm_rotateTo.RewindToBeginning();
		Obj.SetActive(false);
	}

	public void Goto_CustomMatch()
	{
		anm_alphaTo_customMenu.gameObject.SetActive(true);
	}

	public void Goto_MapSelection()
	{
		menPage_MapSelection.SetActive(true);
	}

	#region Move back
	public void CustomToMain()
	{
		ShowGeneralButtons();
		OpenMainMenu();
	}

	public void CustomToMapSelection()
	{
		menPage_CustomMatch.SetActive(false);
		menPage_MapSelection.SetActive(true);
	}

	public void MapSelectionToCustom()
	{
		// The custom-match page reopens only when not in the lobby; the map page closes either
		// way.
		if(!PhotonNetwork.insideLobby)
		{
			menPage_CustomMatch.SetActive(true);
		}
		menPage_MapSelection.SetActive(false);
	}
	#endregion

	#region Animation helpers
	public void ShowGeneralButtons()
	{
		for (int i = 0; i < anm_moveTo_general.Length; i++) 
		{
			anm_moveTo_general[i].StartCoroutine("Move");
		}

		// Fades the custom menu back, then deactivates it once its AlphaTo stops playing.
		StartCoroutine("WaitOnCustomFade");
	}

	IEnumerator WaitOnCustomFade()
	{
		anm_alphaTo_customMenu.RewindToBeginning();
		while(anm_alphaTo_customMenu.playing)
		{
			yield return null;
		}
		
		anm_alphaTo_customMenu.gameObject.SetActive(false);
	}
	#endregion
	#endregion
	#region Weapons

	public void Goto_Weapons()
	{
		// weapon manipulation caller
		menPage_Weapons.SetActive(true);
	}

	public void CloseWeapons()
	{
		menPage_Weapons.SetActive(false);
	}
	#endregion
	#region Shop
	public void Goto_Shop() // '' Called from Store menu Button
	{
		// The shop opens only after in-app purchasing is initialized; before that, the press does
		// nothing.
		if(GlobalVals.IAPInitialized)
		{
			menObj_character.SetActive(false);
			menPage_Shop.SetActive(true);
		}
	}

	public void Goto_Playstore()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.Solvalin.mobArena2");
    }

    public void Goto_CuteLink()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.Solvalin.cuteLink");
    }

    public void ShopToMain()
	{
		menObj_character.SetActive(true);
		menPage_Shop.SetActive(false);
	}
	#endregion
	#region Options
	public void Goto_Options()
	{
		menPage_Options.SetActive(true);
	}

	public void CloseOptions()
	{
		menPage_Options.SetActive(false);
	}
	#endregion
	#endregion

	void Update()
	{
		// Coins are read from PlayerPrefs every frame, so changes made anywhere show up without a
		// callback.
		inf_coins.text = PlayerPrefs.GetInt("coins", 0).ToString();

		// Escape quits only on the top-level menu, where both the character and the logo are
		// active.
		if(menObj_character.activeSelf && Input.GetKeyDown(KeyCode.Escape) && menObj_logo.activeSelf)
		{
			Application.Quit();
		}
	}
}
