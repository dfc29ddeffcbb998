/*
 * Plays the game end to end through the GameTest helpers, as a player would. Run feeds script
 * commands ("click Play", "wait 1.5", "hold trigger 0.5", "key P"). Until polls a condition, with
 * an optional time limit in seconds and a poll step. Printed collects the game's log output, and
 * Find and Exists look up scene objects. Settings go in through PlayerPrefs before Menu or Match
 * loads a scene, because scene loading reads them. The tests then check the shared singletons
 * (GAME, PlayerController, AUDIO, INVENTORY) and PhotonNetwork state. Networked tests start a
 * local server with Server() and get a second player from a Peer, which answers to Send, WaitFor,
 * Count and State.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// One test for each thing the game does, each driving the example's scenes and the game's own buttons and inputs.
public class PlayTests : GameTest
{
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Moving the local player also sets the camera's yaw, since its facing follows
    /// GlobalVals.CamTrans. With yaw 90, forward is +x, which the wall test relies on.
    /// </summary>
    static void Place(Component c, Vector3 pos, float yaw = 0)
    {
        c.transform.position = pos;
        if (c == PlayerController.instance) GlobalVals.CamTrans.rotation = Quaternion.Euler(0, yaw, 0);
    }

    [Fact]
    public void StartBringsUpTheMenuWithStoredSettings()
    {
        PlayerPrefs.SetFloat("MasterVol", 0.3f);
        PlayerPrefs.SetFloat("game_lookSensitivity", 0.8f);
        PlayerPrefs.SetInt("coins", 42);
        // Loading the Loading scene and waiting 1.5 s lets it hand over to MainMenu, applying the
        // stored volume, sensitivity and coins on the way.
        Run("scene Loading", "wait 1.5");
        Assert.Contains("Scene loaded: MainMenu", Printed);
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.Equal(0.8f, SETTINGS.instance.LookSensitity);
        var music = AUDIO.instance.mAudioSourceMusic;
        Assert.True(music.isPlaying && music.clip.name == "st_menu");
        Assert.Equal(5, INVENTORY.instance.Weapons.Length);
        Assert.Equal(new[] { 0, 1 }, INVENTORY.instance.Characters.Select(c => c.GetComponent<ShopItem>().ID));
        Assert.Equal("42", menuMain.instance.inf_coins.text);
        Assert.True(Exists("Play") && Exists("Shop") && Exists("Options"));
        var game = GAME.instance;
        // Reloading MainMenu must keep the same GAME object and must not add a second one.
        Run("scene MainMenu", "wait 0.5");
        Assert.Same(game, Object.FindObjectsOfType<GAME>().Single());
    }

    [Fact]
    public void FirstPlayRunsTheTutorialThenThePicker()
    {
        Server();
        // With the tutorial not done, Play sends the player into the Tutorial scene instead of the
        // mode picker.
        Menu(tutorialDone: false);
        Run("click Play");
        Assert.True(Until(() => Scene == "Tutorial" && PlayerController.instance));
        Assert.Equal(GameType.Solo, GAME.instance.CurrentMode.Type);
        Assert.Same(GAME.instance.TutorialMap, GAME.instance.CurrentMap);
        Run("click FinishTutorial");
        Assert.True(Until(() => Scene == "MainMenu"));
        Assert.True(GAME.instance.IsTutorialComplete());
        // Once the tutorial is marked complete, the same Play button opens the mode picker.
        Run("wait 0.5", "click Play");
        Assert.True(Until(() => Find<MenuChooseMode>()));
    }

    [Fact]
    public void WithoutLanPlayGoesOffline()
    {
        Menu();
        // "net offline" makes Play skip the server, so the room is made locally with this client
        // as its only member and master.
        Run("net offline", "click Play", "wait 0.5");
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(Find<MenuChooseMode>());
        Run("click DeathMatch", "click Arena", "wait 1");
        Assert.Equal("Arena", Scene);
        Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
        Assert.Equal(GameState.Playing, GAME.instance.CurrentState);
        Assert.True(PlayerController.instance);
    }

    [Fact]
    public void SecondPlayerFindsTheFirstPlayersMatch()
    {
        Server();
        // The peer process lives until the using scope ends, when it is disposed.
        using var peer = Peer.InLobby();
        Menu();
        Run("click Play");
        Assert.True(Until(() => Find<MenuChooseMode>()));
        // Cancelling disconnects, so the peer can create its DeathMatch room in the meantime. The
        // later Play then finds it listed with one player.
        Run("click Cancel");
        Assert.True(Until(() => !PhotonNetwork.connected && !Find<MenuChooseMode>()));
        Assert.True(peer.WaitFor("OnJoinedLobby"));
        peer.Send("click DeathMatch", "click Arena");
        Assert.True(peer.WaitFor("Scene loaded: Arena"));
        Run("click Play");
        Assert.True(Until(() => Find<MenuChooseMode>()));
        Run("click DeathMatch");
        Assert.True(Until(() => Find<MapButton>()?.refPlayerCount.text == "1 Player(s) playing"));
        Run("click Arena");
        Assert.True(Until(() => Scene == "Arena" && PlayerController.instance));
        Assert.Contains("searching for mode:1 on Arena", Printed);
        Assert.Equal(2, PhotonNetwork.room.PlayerCount);
        // This client joined the peer's room rather than creating it, so the peer stays master.
        // Both names then show up in the peer's players list.
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.Matches(@"players=\S+,\S+ ", peer.State(","));
    }

    [Fact]
    public void EnteringAMatchSpawnsTheStoredLoadout()
    {
        // CurrChar 1 and CurrWeap 2 are the stored loadout that Match must spawn: the Scout with
        // the BurstRifle.
        PlayerPrefs.SetInt("CurrChar", 1);
        PlayerPrefs.SetInt("CurrWeap", 2);
        var me = Match();
        Assert.Equal(GameState.Playing, GAME.instance.CurrentState);
        Assert.True(Exists("DeathMatchOverlay(Clone)") && ControlManager.instance);
        Assert.Equal("st_deathmatch", AUDIO.instance.mAudioSourceMusic.clip.name);
        Assert.Equal("Scout", me.GetAvatar().GetComponent<ShopItem>().Name);
        Assert.Equal("BurstRifle", Gun.GetComponent<ShopItem>().Name);
        // The player spawns within 1.5 units of one of the map's spawn spots.
        Assert.Contains(GameManager.instance.SpawnSpots, s => Vector3.Distance(s.transform.position, me.transform.position) < 1.5f);
        Assert.Equal("100", Find<HealthBar>().mHealthValue.text);
        Assert.True(Find<Crosshair>().CrosshairImage.enabled);
        Assert.Same(me, Find<PlayerListReal>().Entries.First(e => e.gameObject.activeSelf).mPlayer);
    }

    [Fact]
    public void ShootingSpendsAmmoHitsAndReloads()
    {
        Match();
        // Half a second of fire spends 2 to 5 of the 30-round clip, with a ricochet heard from a
        // hit.
        Run("hold trigger 0.5", "wait 1");
        Assert.InRange(Gun.ammoClip, 25, 28);
        Assert.Contains("sfx_assaultrifle", AudioSource.Played);
        Assert.Contains("sfx_ricochet", AudioSource.Played);
        // The pocket starts at 90, so after the reload it holds 90 minus what was fired. For
        // example, 3 shots leave the clip at 27 and then the pocket at 87.
        int spent = 30 - Gun.ammoClip;
        Run("hold reload 0.1");
        Assert.True(Gun.IsReloading() && Find<Crosshair>().mReloadingDisplay.activeSelf);
        Run("wait 1.6");
        Assert.Equal(30, Gun.ammoClip);
        Assert.Equal(90 - spent, Gun.AmmoPocket);
        // With one round left, holding the trigger empties the clip and the gun reloads by itself
        // within 1.8 s, back to 30.
        Gun.ammoClip = 1;
        Run("hold trigger 0.3", "wait 1.8");
        Assert.Equal(30, Gun.ammoClip);
    }

    [Fact]
    public void MeleeLandsOncePerSwingAtItsRate()
    {
        PlayerPrefs.SetInt("CurrWeap", 1);
        var me = Match();
        var barrel = Find<PSK_DamageableObject>("Barrel0");
        barrel.HealthPoints = 200;
        // CurrWeap 1 is the melee weapon. With yaw 0 the player faces +z, so the barrel stands 1.5
        // units straight ahead.
        Place(me, barrel.transform.position - new Vector3(0, 0, 1.5f));
        Run("hold trigger 2.5", "wait 0.5");
        // 200 to 80 over three swing sounds is 40 per swing, so each swing lands once, not once
        // per frame of contact.
        Assert.Equal(80, barrel.HealthPoints);
        Assert.Equal(3, AudioSource.Played.Count(c => c == "sfx_swing"));
    }

    [Fact]
    public void Key1AndTheScrollWheelSwitchWeapons()
    {
        var me = Match();
        // Adding weapon 3 makes it the second weapon and selects it, so the index starts at 1.
        me.photonView.RPC("rpcAddWeapon", PhotonTargets.All, 3);
        Assert.Equal(1, me.CurrentWeaponIndex);
        Run("key Alpha1");
        Assert.Equal(0, me.CurrentWeaponIndex);
        Assert.True(me.MyWeapons[0].gameObject.activeSelf && !me.MyWeapons[1].gameObject.activeSelf);
        Run("scroll 1");
        Assert.Equal(1, me.CurrentWeaponIndex);
        Run("scroll -1");
        Assert.Equal(0, me.CurrentWeaponIndex);
    }

    // Both players in one DeathMatch room: player 1 here (the master), player 2 in its own process.
    static Peer Duel()
    {
        var peer = Peer.InLobby();
        Menu();
        Run("click Play");
        Assert.True(Until(() => Find<MenuChooseMode>(), 10));
        Run("click DeathMatch", "click Arena");
        Assert.True(Until(() => Scene == "Arena" && PlayerController.instance, 10));
        Assert.True(peer.WaitFor("OnJoinedLobby"));
        peer.Send("click DeathMatch", "click Arena");
        Assert.True(peer.WaitFor("Scene loaded: Arena"));
        // Only once both players are listed in AllPlayers is the duel ready. The further 1.5 s
        // wait comes before any test acts.
        Assert.True(Until(() => GameManager.instance.AllPlayers.Count == 2, 5));
        Run("wait 1.5");
        return peer;
    }

    /// <summary>
    /// This is the first player in AllPlayers that is not the local one. It throws if the peer's
    /// player is not there.
    /// </summary>
    static PlayerController Other => GameManager.instance.AllPlayers.OfType<PlayerController>().First(p => p != PlayerController.instance);

    // Aims at the other player, as a player would, and holds the trigger for a frame.
    static void Fire()
    {
        // The aim goes one unit above the other player's transform position.
        GlobalVals.CamTrans.LookAt(Other.transform.position + Vector3.up);
        ControlManager.instance.mInputTrigger = true;
    }

    [Fact]
    public void DamageDeathScoreAndRespawnBetweenTwoPlayers()
    {
        Server();
        using var peer = Duel();
        var me = PlayerController.instance;
        // Fire runs inside the condition, so a shot is requested on every poll until the first
        // kill, for up to 10 s.
        Assert.True(Until(() => { Fire(); return me.mKills == 1; }, 10, 0));
        Assert.Contains("ui_hit", AudioSource.Played);
        Assert.Contains(Find<LocalKillLog>().GetComponentsInChildren<Text>(), t => t.text.StartsWith("You killed"));
        Assert.Contains(Find<RemoteKillLog>().GetComponentsInChildren<Text>(), t => t.text.Contains(" killed "));
        // After the kill, the local player, as leader, is first in AllPlayers.
        Assert.Same(me, GameManager.instance.AllPlayers[0]);
        // The peer's state line with hp=100 shows it back at full health with no kills.
        Assert.Contains("kills=0", peer.State("hp=100"));
        Assert.True(Until(() => Other.MyHp == 100, 5));
    }

    [Fact]
    public void GoalScoreEndsTheDeathMatchForEveryone()
    {
        Server();
        using var peer = Duel();
        // The peer's current count of home arrivals is taken first, so the later WaitFor only
        // accepts a new arrival.
        int homes = peer.Count("Scene loaded: MainMenu");
        // The test keeps shooting until the kill goal gives VICTORY, within 45 s. Both sides must
        // then see the banner and both must return home and disconnect.
        Assert.True(Until(() => { Fire(); return Printed.Contains("Banner: VICTORY!"); }, 45, 0));
        Assert.Equal(GameState.End, GAME.instance.CurrentState);
        Assert.True(Exists("SummaryOverlay(Clone)"));
        Assert.False(AUDIO.instance.mAudioSourceMusic.isPlaying);
        Assert.True(peer.WaitFor("Banner: VICTORY!", 5));
        Assert.True(Until(() => Scene == "MainMenu" && !PhotonNetwork.connected, 5));
        Assert.True(peer.WaitFor("Scene loaded: MainMenu", 5, homes));
    }

    [Fact]
    public void MasterHandsOffOnBadPingAndFocusAndLeaversAreCleared()
    {
        Server();
        using var peer = Duel();
        // Focus(true) is enough for this client to pass the master role to the peer within 3 s.
        // The peer then reporting a 900 ms ping hands the role back within 30 s.
        Host.Focus(true);
        Assert.True(Until(() => !PhotonNetwork.isMasterClient, 3));
        peer.Send("ping 900");
        Assert.True(Until(() => PhotonNetwork.isMasterClient, 30));
        // When the peer quits, both the room and AllPlayers drop to one player within 5 s.
        peer.Send("quit");
        Assert.True(Until(() => GameManager.instance.AllPlayers.Count == 1 && PhotonNetwork.room.PlayerCount == 1, 5));
    }

    [Fact]
    public void HazardsHurt()
    {
        var me = Match();
        Place(me, Find<DamageZone>("Spikes").transform.position);
        // Standing in Spikes for 2 s costs 25 HP, and the Pit then costs about another 25 over 2.5
        // s.
        Run("wait 2");
        Assert.Equal(75, me.MyHp);
        Place(me, Find<DamageZone>("Pit").transform.position);
        Run("wait 2.5");
        Assert.InRange(me.MyHp, 45, 55);
        float hp = me.MyHp;
        // At (28, 0, 0) the player loses 10 to 15 HP in 1.2 s, while at the origin nothing is
        // lost.
        Place(me, new Vector3(28, 0, 0));
        Run("wait 1.2");
        Assert.InRange(me.MyHp, hp - 15, hp - 10);
        hp = me.MyHp;
        Place(me, Vector3.zero);
        Run("wait 1.2");
        Assert.Equal(hp, me.MyHp);
    }

    [Fact]
    public void SurvivalWavesUntilTheEnd()
    {
        Match("Survival");
        Assert.True(Until(() => Printed.Contains("Banner: Wave 1"), 7));
        float hp = PlayerController.instance.MyHp;
        Run("wait 0.5");
        var bot = Assert.Single(BotsManager.instance.AllBOTS);
        // The bot comes in from beyond its weapon's reach, so the player has room to fight.
        Assert.True(Vector3.Distance(bot.MyTransform.position, PlayerController.instance.MyTransform.position) > bot.GetCurrentWeapon().MaxEffectiveRange);
        // Within 5 s the bot has hurt the player.
        Assert.True(Until(() => PlayerController.instance.MyHp < hp, 5));
        bool Kill(string until) => Until(() =>
        {
            // The living bots are copied out first, so the loop does not depend on AllBOTS staying
            // unchanged while they take damage.
            foreach (var b in BotsManager.instance.AllBOTS.Where(b => b.MyHp > 0).ToArray()) b.takeDirectDamage(999, "fell");
            // The cap comes from Waves[CurrentWave % 2], so the wave configs alternate. For
            // example, wave 2 reads Waves[0].
            Assert.True(BotsManager.instance.AllBOTS.Count(b => b.MyHp > 0) <= SurvivalManager.instance.Waves[SurvivalManager.instance.CurrentWave % 2].MaxActiveMonsters);
            return Printed.Contains(until);
        }, 15);
        Assert.True(Kill("Banner: Wave 2"));
        // Killing every bot through wave 2 ends the run and returns to MainMenu.
        Assert.True(Kill("Scene loaded: MainMenu"));
    }

    // Player 2 here, in the Survival room of player 1 (the master): a death at exactly 0 HP is revived with the next wave.
    [Fact]
    public void ASecondPlayerWhoDiesIsRevivedWithTheNextWave()
    {
        Server();
        using var peer = Peer.InLobby();
        Menu();
        Assert.True(peer.WaitFor("OnJoinedLobby"));
        // The peer creates the Survival room first, so this client joins as player 2 and is not
        // master.
        peer.Send("click Survival", "click Arena");
        Assert.True(peer.WaitFor("Scene loaded: Arena"));
        Run("click Play");
        Assert.True(Until(() => Find<MenuChooseMode>(), 10));
        Run("click Survival", "click Arena");
        Assert.True(Until(() => Scene == "Arena" && PlayerController.instance, 10));
        var me = PlayerController.instance;
        Assert.True(Until(() => BotsManager.instance.AllBOTS.Any(b => b.MyHp > 0), 10));
        // Damage equal to the whole of MyHp leaves exactly 0.
        me.takeDirectDamage((int)me.MyHp, "fell");
        Assert.Equal(0, me.MyHp);
        Assert.True(Until(() =>
        {
            // The bots belong to the master, so they are killed through an RPC to the master
            // client rather than locally.
            foreach (var b in BotsManager.instance.AllBOTS.Where(b => b.MyHp > 0)) b.photonView.RPC("takeDirectDamage", PhotonTargets.MasterClient, 999, "fell");
            return Printed.Contains("Banner: Wave 2");
        }, 30));
        Assert.True(Until(() => me.MyHp > 0, 3));
    }

    [Fact]
    public void PauseMouseQuitAndInactivity()
    {
        Match();
        Run("key P", "wait 0.1");
        // Pausing shows the cursor and blocks input, and Resume undoes both.
        Assert.True(Exists("PauseMenu(Clone)") && Cursor.visible && !GAME.instance.AllowInput);
        Run("click Resume", "wait 0.1");
        Assert.True(!Exists("PauseMenu(Clone)") && GAME.instance.AllowInput && !Cursor.visible);
        // L frees the mouse cursor without pausing.
        Run("key L");
        Assert.True(Cursor.visible);
        Run("click Pause", "click Quit", "wait 0.5");
        Assert.Equal("MainMenu", Scene);
        // In a fresh match, losing focus for 0.5 s shows the SORRY popup and sends the player
        // home.
        Run("wait 0.5", "click Play", "wait 0.5", "click DeathMatch", "click Arena", "wait 1", "focus off", "wait 0.5");
        Assert.Contains("Popup: SORRY!", Printed);
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void ConnectionFailureReturnsHome()
    {
        Server();
        Menu(tutorialDone: false);
        Run("click Play");
        Assert.True(Until(() => Scene == "Tutorial"));
        // Stopping the relay while in the tutorial must surface the WHOOPS popup and return to
        // MainMenu.
        PhotonServer.RelayServer.Stop();
        Assert.True(Until(() => Printed.Contains("Popup: WHOOPS!") && Scene == "MainMenu"));
    }

    [Fact]
    public void PickupsApplyAndRespawn()
    {
        var me = Match();
        me.MyHp = 30;
        Place(me, Find<pickupScript>("HealthPack").transform.position);
        // Coins and the weapon crate are moved onto the health pack, so a single 0.2 s wait picks
        // up all three.
        Place(Find<pickupScript>("Coins"), Find<pickupScript>("HealthPack").transform.position);
        Place(Find<pickupScript>("WeaponCrate"), Find<pickupScript>("HealthPack").transform.position);
        Run("wait 0.2");
        // The health pack adds 50 (30 to 80), the coins add 10, and the crate adds a second
        // weapon.
        Assert.Equal(80, me.MyHp);
        Assert.Equal(10, PlayerPrefs.GetInt("coins"));
        Assert.Equal(2, me.MyWeapons.Count);
        Assert.Contains("ui_weapon", AudioSource.Played);
        // AttackPoint pickups are left out, so exactly the three taken pickups are inactive.
        var taken = Object.FindObjectsOfType<pickupScript>().Where(p => p.Class != pickupType.AttackPoint && !p.Active).ToArray();
        Assert.Equal(3, taken.Length);
        Assert.All(taken, p => Assert.False(p.VisualObj.activeSelf));
        Place(me, Vector3.zero);
        // The player moves off the pickups, since they respawn after about 10 s (RuleTests puts it
        // between 9.8 and 10.2 s).
        Run("wait 10.5");
        Assert.All(taken, p => Assert.True(p.Active && p.VisualObj.activeSelf));
    }

    [Fact]
    public void AimAssistPullsTowardsTheTarget()
    {
        var me = Match();
        // The player stands at z = -10 facing +z, with the bot at x = 1, slightly to the right.
        Place(me, new Vector3(0, 0, -10));
        var bot = Bot(new Vector3(1, 0, 0));
        Run("wait 0.2");
        Assert.Contains(GlobalVals.aimAssist_potentialTargets, t => t.trans.GetComponentInParent<BotController>() == bot);
        Assert.True(bot.GetComponentInChildren<SC_AimAssistHelper>().GetComponent<Collider>().enabled);
        Assert.False(me.GetComponentInChildren<SC_AimAssistHelper>().GetComponent<Collider>().enabled);
        float yaw = GlobalVals.CamTrans.eulerAngles.y;
        // Ten small mouse moves to the right must turn the view between 1 and 20 degrees.
        for (int i = 0; i < 10; i++) Run("mouse 1 0");
        Assert.InRange(GlobalVals.CamTrans.eulerAngles.y, yaw + 1, yaw + 20);
        var gone = new[] { new GameObject("A"), new GameObject("B") };
        foreach (var g in gone) GlobalVals.aimAssist_potentialTargets.Add(new aimAssist_target(g.transform, Time.time + 5));
        foreach (var g in gone) Object.DestroyImmediate(g);
        // Targets whose transforms were destroyed must be dropped within one frame.
        Run("wait 0");
        Assert.DoesNotContain(GlobalVals.aimAssist_potentialTargets, t => t.trans == null);
    }

    [Fact]
    public void MenuPagesEscapeAndRewards()
    {
        Menu();
        GAME.instance.SetGameMode(GameType.DeathMatch);
        Run("scene Arena", "wait 0.5", "click Roster", "wait 2");
        // The Roster request ends with CharactersPage shown and GotoRoster reset to false.
        Assert.True(Exists("CharactersPage") && !GlobalVals.GotoRoster);
        Run("click CloseRoster", "click CustomMatch", "click ToMapSelection");
        Assert.True(Exists("MapSelectionPage") && !Exists("CustomMatchPage"));
        Run("click BackToCustom", "click CloseCustomMatch", "wait 1");
        Assert.False(Exists("CustomMatchPage") || Exists("CharactersPage"));
        Run("click Challenges");
        // Challenges hides the Logo while open and brings it back when closed.
        Assert.True(Exists("ChallengesPage") && !Exists("Logo"));
        Run("click CloseChallenges", "wait 0.2");
        Assert.True(!Exists("ChallengesPage") && Exists("Logo"));
        Run("click FreeCoins");
        // FreeCoins grants 10 coins, stored at once and shown on the menu after the popup closes.
        Assert.Equal("Received <color=yellow>10</color> coins!", Find<popup_reward>()._strAmount.text);
        Assert.Equal(10, PlayerPrefs.GetInt("coins"));
        Run("click CloseReward", "wait 0.1");
        Assert.Equal("10", menuMain.instance.inf_coins.text);
        // Escape in the main menu asks the host to quit.
        Run("key Escape");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void SettingsAreSavedAndAppliedOnEachLoad()
    {
        Menu();
        Run("click Options", "click VolumeLow", "click SensitivityHigh", "click CloseOptions");
        // VolumeLow stores and applies 0.2, and SensitivityHigh sets 1.
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("MasterVol"));
        Assert.Equal(0.2f, AudioListener.volume);
        Assert.Equal(1f, SETTINGS.instance.LookSensitity);
        // The volume is overwritten by hand to prove that loading MainMenu reapplies the stored
        // value.
        AudioListener.volume = 1;
        Run("scene MainMenu", "wait 0.2");
        Assert.Equal(0.2f, AudioListener.volume);
        // The next match's look turns by the stored sensitivity: 90 degrees at 1, 45 at the default 0.5.
        var me = Match();
        float yaw = me.transform.eulerAngles.y;
        Run("look 1 0", "wait 0.75", "look 0 0");
        // Adding 360 before the modulo handles wrapping. For example, 350 turning to 80 gives (80
        // - 350 + 360) % 360 = 90.
        Assert.InRange((me.transform.eulerAngles.y - yaw + 360) % 360, 85, 95);
    }

    [Fact]
    public void PurchaseAnswersUnpaid()
    {
        Menu();
        // The purchase can only be tried once the in-app purchasing layer reports it is
        // initialized.
        Assert.True(Until(() => GlobalVals.IAPInitialized, 2));
        Run("click Shop", "click BuySniper", "wait 0.5");
        // An unpaid purchase answers FAILED and unlocks neither Sniper nor NoAds.
        Assert.Contains("Popup: FAILED", Printed);
        Assert.Equal(0, PlayerPrefs.GetInt("Sniper"));
        Assert.Equal(0, PlayerPrefs.GetInt("NoAds"));
    }

    [Fact]
    public void InterstitialOnReturnUnlessNoAdsAndNotInactivity()
    {
        var me = Match();
        Run("click Pause", "click Quit", "wait 0.2");
        Assert.Contains("should see ad", Printed);
        var ads = SE_Monetization_Ads.instance;
        Run("click Play", "wait 0.5", "click DeathMatch", "click Arena", "wait 1");
        // While an interstitial is showing, losing focus must not kick the player from the match.
        ads.m_IsInterstitialShowing = true;
        Run("focus off", "wait 0.5");
        Assert.Equal("Arena", Scene);
        PlayerPrefs.SetInt("NoAds", 1);
        // The number of Split pieces is the number of ad messages plus one, so an equal count
        // afterwards means no new ad.
        int shown = Printed.Split("should see ad").Length;
        Run("click Pause", "click Quit", "wait 0.2");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(shown, Printed.Split("should see ad").Length);
    }

    [Fact]
    public void EffectsAndWidgets()
    {
        Run("scene Loading", "wait 0.1");
        // Early in loading, the progress bar is partly but not fully filled.
        Assert.InRange(Find<SE_LoadSceneOnAwake>().m_ProgressBar.fillAmount, 0.1f, 0.8f);
        Match();
        Assert.Equal(30, Camera.main.layerCullDistances[8]);
        Assert.False(Exists("Grass"));
        Assert.Null(Find<MeshRenderer>("SpawnMarker"));
        // Dropping the player to y = -3 turns on fog with density 0.1.
        Place(PlayerController.instance, new Vector3(0, -3, 0));
        Run("wait 0.1");
        Assert.True(RenderSettings.fog && RenderSettings.fogDensity == 0.1f);
        Run("wait 3");
        Assert.True(Find<DecalInfo>("Decal(Clone)"));
        Assert.InRange(Object.FindObjectsOfType<vfx_Particle>().Length, 1, 2);
        var countdown = Find<UiCountdown>();
        countdown.mSeconds = 125;
        var progress = Find<UiProgressBar>();
        // The progress bar's Value is out of 100, so 40 fills 0.4 of the bar.
        progress.Value = 40;
        var dots = Find<UiSequentialToggle>().mItems;
        // The lit dot must move one step on, wrapping after 3, within 1.1 s.
        int lit = System.Array.FindIndex(dots, d => d.activeSelf);
        UiObjectiveBanner.instance.showMessage("GO");
        Run("wait 1.1");
        // The countdown shows 125 s as minutes and seconds, 02:05.
        Assert.Equal("02:05", countdown.mCountdown.text);
        Assert.Equal(0.4f, progress.mBar.fillAmount);
        Assert.Equal(new[] { (lit + 1) % 3 }, Enumerable.Range(0, 3).Where(i => dots[i].activeSelf));
        Assert.Equal("GO", UiObjectiveBanner.instance.mMessage.text);
        Assert.False(Exists("WebGLNotice"));
        // Outside WebGL, a ToggleIfWebGL with StateIfWebGL false leaves its object active.
        var shown = new GameObject("ShownOffWebGL").AddComponent<ToggleIfWebGL>();
        shown.StateIfWebGL = false;
        Run("wait 0.05");
        Assert.True(shown.gameObject.activeSelf);
    }

    [Fact]
    public void WallsStopAWalkAndAJumpLandsBackOnTheFloor()
    {
        var me = Match();
        // The player starts at x = 25 facing +x (yaw 90) and walks for 2 s. The wall stops them
        // between x = 28.8 and 29.
        Place(me, new Vector3(25, 0, 0), 90);
        Run("move 0 1", "wait 2", "move 0 0");
        Assert.InRange(me.transform.position.x, 28.8f, 29f);
        Run("hold jump 0.2", "wait 0.2");
        Assert.True(me.transform.position.y > 1);
        Run("wait 1");
        // After the jump rises above 1, the player lands back at y = 0 to three decimals.
        Assert.Equal(0, me.transform.position.y, 3);
    }

    [Fact]
    public void PskDemoFiresScrollsAndLooks()
    {
        Run("scene PSKDemo", "wait 0.2");
        var label = Find<psk_demo_weaponManager>().WeaponName;
        string first = label.text;
        // Scrolling down switches the demo's weapon, which changes its name label.
        Run("scroll -1", "wait 0.05");
        Assert.NotEqual(first, label.text);
        var launcher = Find<psk_demo_lookAt>().transform;
        Run("cursor 0 0", "wait 0.1");
        var before = launcher.forward;
        // Moving the cursor from the corner to three quarters across and a quarter up must turn
        // the launcher.
        Run($"cursor {Camera.main.pixelWidth * 3 / 4} {Camera.main.pixelHeight / 4}", "wait 0.1");
        Assert.NotEqual(before, launcher.forward);
        Run("hold mouse0 0.5");
        Assert.Contains(Object.FindObjectsOfType<PSK_Projectile>(), p => p.gameObject.activeSelf);
    }
}
