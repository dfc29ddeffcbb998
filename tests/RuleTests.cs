/*
 * Checks the rules beneath play by calling the game's methods directly inside a scene built by
 * Match or Menu. Fields are set by hand and the result is read back, sometimes after a short
 * Run("wait ...") so that frame updates apply the change. Spot and Flat measure spawns against the
 * map's spawn spots on the ground plane, and Bot adds a target at a chosen point. Most tests walk
 * a worked case: ammo arithmetic, falloff distances, weighted draw counts and countdown
 * formatting.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The rules that play rests on, called on the game's own methods in a built world.
public class RuleTests : GameTest
{
    static Vector3 Spot(int i) => GameManager.instance.SpawnSpots[i].transform.position;

    /// <summary>
    /// This is the distance on the ground plane, with height ignored. For example, (0,5,0) to
    /// (3,0,4) gives 5.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0; return Vector3.Distance(a, b); }

    [Fact]
    public void GetSpawnSkipsSpotsHeldByTheLivingAndFallsBackInTurn()
    {
        var me = Match();
        var gm = GameManager.instance;
        var t = new GameObject("Spawned").transform;
        me.transform.position = Spot(0);
        // While a living player holds spot 0, ten picks in a row all land on spot 1.
        for (int i = 0; i < 10; i++) { gm.GetSpawn(t); Assert.True(Flat(t.position, Spot(1)) <= 1.5f); }
        me.MyHp = 0;
        // A dead player holds nothing, so 30 picks use both spot 0 and another spot.
        var used = Enumerable.Range(0, 30).Select(_ => { gm.GetSpawn(t); return Flat(t.position, Spot(0)) <= 1.5f; }).Distinct().Count();
        Assert.Equal(2, used);
        me.MyHp = 100;
        gm.GetSpawn(me.transform);
        Assert.DoesNotContain("no clear spawns found", Printed);
        var bot = Bot(Spot(1));
        me.transform.position = Spot(0);
        // With spot 0 held by the player and spot 1 held by the bot, no spot is clear. GetSpawn
        // logs that and falls back by alternating.
        gm.AllPlayers.Add(bot);
        var picks = Enumerable.Range(0, 4).Select(_ => { gm.GetSpawn(t); return Flat(t.position, Spot(0)) <= 1.5f; }).ToArray();
        Assert.Contains("no clear spawns found", Printed);
        Assert.Equal(new[] { picks[0], !picks[0], picks[0], !picks[0] }, picks);
    }

    [Fact]
    public void GetMaxPlayersIsTheSmallerOfMapAndModeDoubledInProduction()
    {
        Menu();
        var game = GAME.instance;
        game.SetGameMode(GameType.Survival);
        game.SetMap(new Map { MaxPlayers = 6 });
        // Survival caps the room at 4, so a 6-player map gives 4 while a 3-player map gives 3.
        // ProductionMode doubles the result, 3 to 6.
        Assert.Equal(4, game.GetMaxPlayers());
        game.SetMap(new Map { MaxPlayers = 3 });
        Assert.Equal(3, game.GetMaxPlayers());
        game.ProductionMode = true;
        Assert.Equal(6, game.GetMaxPlayers());
    }

    [Fact]
    public void OnlyTheKillGoalEndsAKillsMatch()
    {
        var me = Match();
        me.mKills = 2;
        Run("wait 0.2");
        Assert.Equal(GameState.Playing, GAME.instance.CurrentState);
        // In DeathMatch the goal is 3 kills: 2 keep the match going, 3 end it with VICTORY and
        // return to Menu.
        me.mKills = 3;
        Run("wait 0.5");
        Assert.Contains("Banner: VICTORY!", Printed);
        Assert.Equal(GameState.Menu, GAME.instance.CurrentState);
        me = Match("Survival");
        // Survival has no kill goal, so even 99 kills leave it Playing.
        me.mKills = 99;
        Run("wait 0.2");
        Assert.Equal(GameState.Playing, GAME.instance.CurrentState);
    }

    [Fact]
    public void RoomsCarryTheModeIndexAndMapAndBadGameTypesAreIgnored()
    {
        Menu();
        Run("net offline", "click Play", "wait 0.2");
        // Reordered, so that a mode's index is not its type.
        var modes = GAME.instance.GameModes;
        modes.Reverse();
        // After reversing, the list is renumbered so that SelectionIndex follows list order.
        // Survival ends up at index 0.
        for (int i = 0; i < modes.Count; i++) modes[i].SelectionIndex = i;
        GAME.instance.SetGameMode(GameType.Survival);
        GAME.instance.SetMap(GAME.instance.Maps[0]);
        NETWORK.instance.CreateRoom();
        Run("wait 0.5");
        var props = PhotonNetwork.room.CustomProperties;
        Assert.Equal(4, PhotonNetwork.room.MaxPlayers);
        Assert.Equal(0, props[NETWORK.instance.KeyGameType]);
        Assert.Equal("Arena", props[NETWORK.instance.KeyMap]);
        // The room stores the mode's index (0), not its type, under both KeyGameType and key_gt.
        Assert.Equal(0, props["key_gt"]);
        Assert.Equal(GameType.Survival, GAME.instance.CurrentMode.Type);
        var nm = Find<NetworkManager>();
        void Changed(object v) => nm.OnPhotonCustomRoomPropertiesChanged(new Hashtable { ["key_gt"] = v });
        Changed(1);
        Assert.Equal(GameType.DeathMatch, GAME.instance.CurrentMode.Type);
        // Only an int in range switches the mode. The string "0", index 3 and -1 all leave
        // DeathMatch in place.
        Changed("0");
        Changed(3);
        Changed(-1);
        Assert.Equal(GameType.DeathMatch, GAME.instance.CurrentMode.Type);
    }

    [Fact]
    public void WeightedPicksFollowTheirWeights()
    {
        Match("Survival");
        var weapons = INVENTORY.instance.Weapons;
        var counts = new int[weapons.Length];
        for (int i = 0; i < 1200; i++) counts[INVENTORY.instance.GetWeaponBasedOnPriority()]++;
        // Each weapon is expected near Priority × 100 of 1200 draws, within 30%. For example,
        // priority 3 allows 210 to 390.
        for (int i = 0; i < weapons.Length; i++) Assert.InRange(counts[i], weapons[i].GetComponent<ShopItem>().Priority * 70, weapons[i].GetComponent<ShopItem>().Priority * 130);
        foreach (var w in weapons) w.GetComponent<ShopItem>().Priority = 0;
        // With every priority at 0, draws fall back to every weapon, so 200 draws reach all of
        // them.
        Assert.Equal(weapons.Length, Enumerable.Range(0, 200).Select(_ => INVENTORY.instance.GetWeaponBasedOnPriority()).Distinct().Count());
        var survival = SurvivalManager.instance;
        int zombies = Enumerable.Range(0, 400).Count(_ => (int)Call(survival, "GetRandomEnemy") == 0);
        // Enemy 0 must come out about three times in four, 270 to 330 of 400.
        Assert.InRange(zombies, 270, 330);
        foreach (var e in survival.Waves[0].PossibleEnemies) e.chance = 0;
        // With every chance at 0, the pick falls back to enemy 0.
        Assert.Equal(0, Call(survival, "GetRandomEnemy"));
    }

    [Fact]
    public void ReloadFillsTheClipFromThePocket()
    {
        Match();
        var w = Gun;
        (w.clipSize, w.ammoClip, w.AmmoPocket) = (32, 10, 15);
        w.OnReloadComplete();
        // Topping up 10 to 32 needs 22, but only 15 are in the pocket, so the clip reaches 25 and
        // the pocket 0. With 100 in the pocket, 22 move over, giving 32 and 78.
        Assert.Equal((25, 0), (w.ammoClip, w.AmmoPocket));
        (w.ammoClip, w.AmmoPocket) = (10, 100);
        w.OnReloadComplete();
        Assert.Equal((32, 78), (w.ammoClip, w.AmmoPocket));
        (w.ammoClip, w.AmmoPocket, w.InfinitePocket) = (10, 15, true);
        w.OnReloadComplete();
        // An infinite pocket gives its amount without being drained: 10 + 15 = 25, and the pocket
        // stays 15.
        Assert.Equal((25, 15), (w.ammoClip, w.AmmoPocket));
        w.AddAmmo(1000);
        Assert.Equal(w.AmmoPocketLimit, w.AmmoPocket);
        (w.ammoClip, w.AmmoPocket, w.InfinitePocket) = (10, 0, false);
        // With an empty pocket, RequestReload does not start a reload.
        w.RequestReload();
        Assert.False(w.IsReloading());
    }

    [Fact]
    public void ClipsAreClampedAndBurstsFireTheirCountOrWhatIsLeft()
    {
        PlayerPrefs.SetInt("CurrWeap", 2);
        Match();
        var w = Gun;
        w.ammoClip = 99;
        Run("wait 0.05");
        // The burst rifle's clip is clamped to its size, 24, within a frame.
        Assert.Equal(24, w.ammoClip);
        Run("hold trigger 0.1", "wait 0.5");
        // One burst spends 3 rounds (24 to 21).
        Assert.Equal(21, w.ammoClip);
        Run("hold trigger 0.05");
        w.Deselect();
        w.Select();
        Run("wait 0.5", "hold trigger 0.1", "wait 0.5");
        // Going from 21 to 17 is four rounds over the short hold and one full three-round burst.
        // Deselect therefore cut the first burst off after one shot.
        Assert.Equal(17, w.ammoClip);
        w.ammoClip = 2;
        Run("hold trigger 0.1", "wait 0.5");
        // With 2 rounds left, the burst fires only those 2.
        Assert.Equal(0, w.ammoClip);
        w.clipSize = 0;
        w.ammoClip = 5;
        Run("wait 0.05");
        // A clipSize of 0 turns clamping off, so 5 stays.
        Assert.Equal(5, w.ammoClip);
    }

    [Fact]
    public void SniperShotsAreServerSideAndTheScopeTogglesOnlyWhenReady()
    {
        PlayerPrefs.SetInt("CurrWeap", 4);
        Match();
        var w = Gun;
        Run("hold aim 0.1", "wait 0.1");
        // Aiming with the sniper (CurrWeap 4) swaps the crosshair for the scope, and aiming again
        // closes it.
        Assert.True(w.mIsSniping && Find<HudScope>() && !Find<Crosshair>());
        Run("hold aim 0.1", "wait 0.1");
        Assert.False(w.mIsSniping);
        Assert.True(w.IsServerOnly());
        int before = PhotonNetwork.AllocateViewID();
        Run("hold trigger 0.1", "wait 0.1");
        // A server-side shot allocates at least one view ID, so the next ID comes after before +
        // 1.
        Assert.True(PhotonNetwork.AllocateViewID() > before + 1);
        Run("hold reload 0.1", "hold aim 0.1");
        // The scope does not open while the sniper is reloading.
        Assert.False(w.mIsSniping);
    }

    [Fact]
    public void AreaDamageFallsOffWithDistanceAndWallsBlockIt()
    {
        var me = Match();
        var rocket = Object.Instantiate(Resources.Load<GameObject>("Rocket")).GetComponent<PSK_AreaOfEffectDamage>();
        var bot = Bot(Vector3.zero);
        rocket.DealDamage(new Vector3(0, 1, -2.5f), me, new PSK_DamageInfo { Damage = 50 });
        Assert.Equal(30, bot.MyHp, 3);
        var wall = new GameObject("Wall") { tag = "Wall" };
        wall.transform.position = new Vector3(0, 1, -1.5f);
        wall.AddComponent<BoxCollider>().size = new Vector3(3, 3, 0.2f);
        rocket.DealDamage(new Vector3(0, 1, -2.5f), me, new PSK_DamageInfo { Damage = 50 });
        // The wall-tagged box between the blast and the bot blocks all damage.
        Assert.Equal(30, bot.MyHp, 3);
        rocket.m_BlockingTags = new string[0];
        rocket.DealDamage(new Vector3(0, 1, -4.5f), me, new PSK_DamageInfo { Damage = 10 });
        // Blasts of 10 land 1 from z = -4.5 and 5 from z = -2.5. This fits damage scaled by (1 -
        // distance / 5).
        Assert.Equal(29, bot.MyHp, 3);
        rocket.DealDamage(new Vector3(0, 1, -2.5f), me, new PSK_DamageInfo { Damage = 10 });
        Assert.Equal(24, bot.MyHp, 3);
        me.transform.position = new Vector3(0, 0, -4);
        rocket.DealDamage(new Vector3(0, 1, -4.5f), me, new PSK_DamageInfo { Damage = 10 });
        // The rocket's owner, standing inside the blast, takes no damage.
        Assert.Equal(100, me.MyHp);
        GAME.instance.CurrentMode.TeamPlay = true;
        rocket.DealDamage(new Vector3(0, 1, -2.5f), null, new PSK_DamageInfo { Damage = 10 });
        Assert.Equal(23, bot.MyHp, 3);
    }

    [Fact]
    public void BeamsStopWhenOutOfEnergyOrBouncesAndEndAtFullLength()
    {
        Match();
        var laser = Find<PSK_Beam>("Laser");
        var line = laser.GetComponent<LineRenderer>();
        var start = laser.transform.position;
        Run("wait 0.05");
        Assert.Equal(2, line.positionCount);
        // The beam with no bounces is a two-point line ending near z = 29.5.
        Assert.Equal(29.5f, line.GetPosition(1).z, 0.3f);
        (laser.DefaultEnergy, laser.MaxBounce) = (5, 2);
        Run("wait 0.05");
        // With energy 5 and up to 2 bounces, the line gains one bounce point.
        Assert.Equal(3, line.positionCount);
        laser.potentialTargets = 0;
        Run("wait 0.05");
        Assert.Equal(2, line.positionCount);
        // With no targets to hit, the beam runs its full MaxLength along its forward direction.
        Assert.Equal(start + laser.transform.forward * laser.MaxLength, line.GetPosition(1));
    }

    [Fact]
    public void ColliderDamageHitsEachColliderOncePerSetup()
    {
        PlayerPrefs.SetInt("CurrWeap", 1);
        var me = Match();
        var swing = me.GetComponentInChildren<PSK_ColliderDamage>(true);
        var bot = Bot(new Vector3(10, 0, 10));
        var body = bot.GetComponent<BoxCollider>();
        swing.Setup(me);
        swing.SendMessage("OnTriggerEnter", body);
        swing.SendMessage("OnTriggerEnter", body);
        // A second enter by the same collider after one Setup does no further damage.
        Assert.Equal(20, bot.MyHp);
        swing.Setup(me);
        swing.SendMessage("OnTriggerEnter", body);
        // A new Setup allows a new hit, and the collider is turned off afterwards.
        Assert.True(bot.MyHp < 0);
        Assert.False(swing.GetComponent<Collider>().enabled);
        var other = Bot(new Vector3(-10, 0, 10));
        swing.Setup(me);
        // A collision counts the same as a trigger enter and hits the other bot once.
        swing.SendMessage("OnCollisionEnter", new Collision { collider = other.GetComponent<BoxCollider>(), contacts = new[] { new ContactPoint { normal = Vector3.up } } });
        Assert.Equal(20, other.MyHp);
    }

    [Fact]
    public void RepeatColliderDamageHitsAgainUntilItsLifetimeEnds()
    {
        PlayerPrefs.SetInt("CurrWeap", 1);
        var me = Match();
        var swing = me.GetComponentInChildren<PSK_ColliderDamage>(true);
        (swing.RepeatDamage, swing.RepeatHitPerSecond, swing.Lifetime) = (true, 0.2f, 1);
        // Energy loss is zeroed so that repeated hits are not stopped by energy.
        foreach (var s in swing.TagSpecificInfo) s.EnergyLoss = 0;
        var bot = Bot(swing.transform.position);
        swing.Setup(me);
        Run("wait 0.5");
        Assert.True(bot.MyHp < 0);
        var collider = swing.GetComponent<Collider>();
        Run("wait 0.6");
        // After the 1 s lifetime, the collider stays off, checked every 0.01 s for 0.5 s.
        Assert.False(Until(() => collider.enabled, 0.5f, 0.01f));
    }

    [Fact]
    public void HitIndicatorsFollowTheirPointAfterTheSpectatedCharacterChanges()
    {
        Match();
        var bot = Bot(new Vector3(0, 0, 5));
        HudManager.instance.AddOnscreenHitIndicator(bot.transform);
        var marker = Find<UiHudHitIndicator>();
        Run("wait 1.2");
        // The indicator for the bot has gone inactive within 1.2 s.
        Assert.False(marker.gameObject.activeSelf);
        GAME.instance.SpectatedCharacter = bot;
        var again = PoolManager.Spawn("hudHitIndicator").GetComponent<UiHudHitIndicator>();
        again.isWaypoint = true;
        // Once the spectated character changes, a waypoint 5 units ahead of the camera still shows
        // and logs "onscreen".
        again.Setup(Camera.main.transform.position + Camera.main.transform.forward * 5);
        Run("wait 0.1");
        Assert.True(again.gameObject.activeSelf);
        Assert.Contains("onscreen", Printed);
    }

    [Fact]
    public void TakenPickupsRespawnOrGoAway()
    {
        var me = Match();
        var placed = Find<pickupScript>("Coins");
        placed.Take(me);
        Assert.False(placed.Active || placed.VisualObj.activeSelf || placed.GetComponent<Collider>().enabled);
        Run("wait 9.8");
        // A placed pickup comes back between 9.8 and 10.2 s after being taken.
        Assert.False(placed.Active);
        Run("wait 0.4");
        Assert.True(placed.Active && placed.VisualObj.activeSelf && placed.GetComponent<Collider>().enabled);
        var dropped = Object.Instantiate(placed.gameObject).GetComponent<pickupScript>();
        dropped.PlacedOnMap = false;
        dropped.SendMessage("OnDynamicCreation");
        Assert.True(dropped.Active);
        dropped.Take(me);
        Run("wait 0.05");
        // A dropped pickup (PlacedOnMap false) is destroyed within a frame, so the Unity null
        // check fails.
        Assert.False(dropped);
    }

    [Fact]
    public void KillLogsKeepOneMoreThanTheLimitNewestFirstAndExpire()
    {
        Match();
        var local = LocalKillLog.instance;
        for (int i = 0; i < 8; i++) MessagesManager.instance.UpdateLocalLog("kill " + i, i);
        MessagesManager.instance.UpdateRemoteLog("remote");
        Run("wait 0.05");
        // After 8 entries, the local log keeps MaxMessages + 1, with the newest ("kill 7") first.
        Assert.Equal(local.MaxMessages + 1, local.transform.childCount);
        Assert.Equal("kill 7", local.transform.GetChild(0).GetComponent<LocalKillLogEntry>().refMessage.text);
        Assert.Equal("remote", RemoteKillLog.instance.GetComponentInChildren<Text>().text);
        Run("wait 5");
        // Within 5 s every entry in both logs has expired.
        Assert.Equal(0, local.transform.childCount + RemoteKillLog.instance.transform.childCount);
    }

    [Fact]
    public void ToolsMath()
    {
        Assert.Equal(5f, TOOLS.Distance(Vector3.zero, new Vector3(3, 4, 0)));
        // 350 is -10 within -20 to 20, so it stays 350. 300 is outside 340 to 20 and is clamped to
        // 340, while 90 is clamped to 20.
        Assert.Equal(350f, TOOLS.ClampAngle(350, -20, 20), 3);
        Assert.Equal(340f, TOOLS.ClampAngle(300, 340, 20), 3);
        Assert.Equal(20f, TOOLS.ClampAngle(90, -20, 20), 3);
        // Only x and y count: atan2(1, 1) is 45 degrees whatever z is.
        Assert.Equal(45f, TOOLS.AngleInDeg(Vector3.zero, new Vector3(1, 1, 9)), 3);
        Assert.True(TOOLS.LinePlaneIntersection(out var hit, Vector3.zero, Vector3.forward, Vector3.forward, new Vector3(0, 0, 2)));
        Assert.Equal(new Vector3(0, 0, 2), hit);
        // A line parallel to the plane gives false. A non-unit direction (0,0,4) still hits z = 2,
        // so its length does not matter.
        Assert.False(TOOLS.LinePlaneIntersection(out hit, Vector3.zero, Vector3.right, Vector3.forward, new Vector3(0, 0, 2)));
        Assert.True(TOOLS.LinePlaneIntersection(out hit, Vector3.zero, new Vector3(0, 0, 4), Vector3.forward, new Vector3(0, 0, 2)));
        Assert.Equal(new Vector3(0, 0, 2), hit);
        var root = new GameObject("root");
        var a = new GameObject("a"); a.transform.SetParent(root.transform);
        var deep = new GameObject("x"); deep.transform.SetParent(a.transform); deep.SetActive(false);
        var near = new GameObject("x"); near.transform.SetParent(root.transform);
        // The nearer "x" is found before the deeper one, while an inactive child can still be
        // found. SetLayer reaches inactive descendants too.
        Assert.Same(near.transform, root.transform.FindInChildren("x"));
        Assert.Same(deep.transform, a.transform.FindInChildren("x"));
        root.SetLayer(8);
        Assert.Equal(8, deep.layer);
    }

    [Fact]
    public void MultiKeyDictionaryGrowsOnlyThroughItsIndexer()
    {
        var d = new MultiKeyDictionary<string, int, string>();
        // ContainsKey does not add entries, but reading d["b"] creates an empty inner map, so the
        // count becomes 2.
        Assert.False(d.ContainsKey("a", 1));
        Assert.Empty(d);
        d["a"][1] = "x";
        Assert.True(d.ContainsKey("a", 1) && !d.ContainsKey("a", 2));
        Assert.Empty(d["b"]);
        Assert.Equal(2, d.Count);
    }

    [Fact]
    public void CountdownShowsMinutesAndSeconds()
    {
        Match();
        var c = Find<UiCountdown>();
        foreach (var (s, text) in new[] { (125.0, "02:05"), (59.9, "00:59"), (3600.0, "60:00") })
        {
            c.mSeconds = s;
            Run("wait 0.02");
            Assert.Equal(text, c.mCountdown.text);
        }
        c.Show("Next wave");
        // Show with no argument keeps the previous label.
        c.Show();
        Assert.Equal("Next wave", c.mLabel.text);
    }
}
