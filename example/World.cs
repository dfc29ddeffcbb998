/*
 * Builds the game's content in code. Register first fills the layer-name table, then builds the
 * effect, weapon, character and UI prefabs, keeping the ones other code refers to in static
 * fields, and then registers five scene builders by name. The order matters because later prefabs
 * and every scene builder read those fields: s_decal is used by the hit effects, s_tag by the
 * combatants, and s_scoreRow by the summary and the HUD. While a scene is built, Go collects every
 * parentless object in s_roots, and each root then goes through Serialize. Every prefab goes
 * through Serialize too. Core makes the GAME object only once and reuses it on later menu loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;

// The editor's part: the scenes and prefabs the game loads, built in code with blank placeholder art.
public static class World
{
    /// <summary>
    /// Scene names passed to Scene in Register and to the Map entries in Core; the Loading scene
    /// loads Menu.
    /// </summary>
    public const string Loading = "Loading", Menu = "MainMenu", Tutorial = "Tutorial", Arena = "Arena", Demo = "PSKDemo";
    /// <summary>
    /// Layer numbers that match the positions of "Props", "Player" and "AI" in the names array in
    /// Register; Mask turns them into bitmasks.
    /// </summary>
    const int Props = 8, Players = 9, AI = 10;

    /// <summary>
    /// Prefabs made by Effects, Characters and Menus; they are null until Register has run those
    /// methods, and other prefabs and the scene builders read them.
    /// </summary>
    static GameObject s_picker, s_pause, s_popup, s_mobile, s_overlayDM, s_overlaySurvival, s_summary, s_tag, s_aimHelper;
    static GameObject s_banner, s_victory, s_failed, s_scoreRow, s_logRow, s_killRow, s_decal, s_bullet, s_demoBeam, s_demoTarget, s_blast;
    /// <summary>
    /// Index 0 is Runner and index 1 is Zombie, in the order of the names in Characters; the
    /// survival waves pick from them by index.
    /// </summary>
    static GameObject[] s_enemies;
    /// <summary>
    /// The parentless objects of the scene now being built; Go adds to it, and Scene clears it and
    /// then serializes it.
    /// </summary>
    static readonly List<GameObject> s_roots = new List<GameObject>();

    // Registers the layers, every prefab and the scenes (build order: Loading, MainMenu, Tutorial, Arena, PSKDemo).
    public static void Register()
    {
        // A name's position in the array is its layer number, so Props is 8, Player 9 and AI 10,
        // matching the constants; empty names leave layers 3, 6 and 7 unnamed.
        string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Props", "Player", "AI" };
        // Pads the 11 given names with 21 empty strings, so the table always has 32 entries, one
        // per Unity layer.
        Host.LayerNames = layers.Concat(Enumerable.Repeat("", 32 - layers.Length)).ToArray();
        // Effects must run before Characters, because Combatant gives every character s_tag, and
        // it must run before the demo, which uses s_bullet, s_demoBeam and s_demoTarget.
        Effects();
        Characters();
        Menus();
        // The start scene loads the menu in the background behind a progress bar.
        Scene(Loading, () => { var g = Go("Loader"); g.Add<SE_LoadSceneOnAwake>(l => { l.m_SceneName = Menu; l.m_ProgressBar = Img(g.transform, "Bar"); }); });
        // Each builder runs only when Host calls the registered action; Tutorial and Arena share
        // BuildMatch and differ only in the flag.
        Scene(Menu, BuildMenu);
        Scene(Tutorial, () => BuildMatch(true));
        Scene(Arena, () => BuildMatch(false));
        Scene(Demo, BuildDemo);
    }

    // ---------------------------------------------------------------- helpers

    static void Scene(string name, Action build) => Host.RegisterScene(name, () =>
    {
        // Clearing first keeps the roots of a scene built earlier from being serialized again or
        // mixed into this one.
        s_roots.Clear();
        build();
        // Only the roots are passed, because Serialize itself walks every child, inactive ones
        // included.
        foreach (var r in s_roots) Serialize(r);
    });

    /// <summary>
    /// Serialize runs after build, and it only fills fields that are still null, so anything build
    /// set keeps its value.
    /// </summary>
    static GameObject Prefab(string path, Action<GameObject> build) => Host.Prefab(path, g => { build(g); Serialize(g); });

    // A prefab that only fields refer to (not loaded through Resources).
    static GameObject Asset(string name, Action<GameObject> build) => Prefab(null, g => { g.name = name; build(g); });

    /// <summary>
    /// An object without a parent becomes a scene root and goes into s_roots; an object with a
    /// parent reaches Serialize through its root.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Passing false keeps the local transform, so a child starts at its parent's origin and a
        // later localPosition is measured from there.
        if (parent) go.transform.SetParent(parent, false);
        else s_roots.Add(go);
        // Inactive objects (pages, hidden markers, the map-button template) are still built fully,
        // and Serialize still reaches them.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// pos is local to the parent, or a world position when parent is null; the tag and layer
    /// decide what projectiles, beams and masks react to.
    /// </summary>
    static GameObject Go(string name, Transform parent, Vector3 pos, string tag = "Untagged", int layer = 0)
    {
        var go = Go(name, parent);
        go.transform.localPosition = pos;
        go.tag = tag;
        go.layer = layer;
        return go;
    }

    /// <summary>
    /// An extension method: set runs right after AddComponent, so the values it sets are in place
    /// before Serialize looks for nulls.
    /// </summary>
    static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    static Text Label(Transform parent, string name, string text = "") => Go(name, parent).Add<Text>(t => t.text = text);

    /// <summary>
    /// Passing active as false gives an image that starts hidden.
    /// </summary>
    static Image Img(Transform parent, string name, bool active = true) => Go(name, parent, active).Add<Image>();

    /// <summary>
    /// Menu pages start inactive and are only shown through the menu's own methods.
    /// </summary>
    static GameObject Page(Transform parent, string name) => Go(name, parent, false);

    // A button whose onClick calls target.method(arg), as set up in the inspector; its label is its name.
    static Button Btn(Transform parent, string name, Object target = null, string method = null, object arg = null)
    {
        // A listener is only added when the target is a live Unity object, so a null target, such
        // as GAME.instance before Core has run, leaves the button with no call; the mode buttons
        // pass no target and add their listeners themselves.
        var b = Go(name, parent).Add<Button>();
        if (target) b.onClick.AddPersistentListener(target, method, arg);
        // The child label shows the button's object name, so the name given is also the text the
        // player sees.
        Label(b.transform, "Label", name);
        return b;
    }

    /// <summary>
    /// One second of mono audio: 44100 samples at 44100 Hz, not streamed, with no sample data set.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    /// <summary>
    /// The default center is the object's origin, and by default the collider is solid rather than
    /// a trigger.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, Vector3 center = default, bool trigger = false)
        => go.Add<BoxCollider>(c => { c.size = size; c.center = center; c.isTrigger = trigger; });

    static PhotonView View(GameObject go, int id) => go.Add<PhotonView>(v => v.viewID = id);

    /// <summary>
    /// ORs one bit per layer; for example Mask(2, AI) is 4 | 1024 = 1028, and ~Mask(2, AI) covers
    /// every layer except Ignore Raycast and AI.
    /// </summary>
    static int Mask(params int[] layers) => layers.Aggregate(0, (m, l) => m | 1 << l);

    /// <summary>
    /// A damageable surface gets fxBlood unless it is a Prop: Surface("Player", true) gives
    /// fxBlood, while Surface("Prop", true) and Surface("Wall", false) give fxSparks.
    /// </summary>
    static PSK_ProjectileSurfaceInfo Surface(string tag, bool damage) => new PSK_ProjectileSurfaceInfo { Tag = tag, hitFX = damage && tag != "Prop" ? "fxBlood" : "fxSparks", EnergyLoss = 1, Damageable = damage };

    /// <summary>
    /// A new array on each call, so no two components share the same surface table.
    /// </summary>
    static PSK_ProjectileSurfaceInfo[] Surfaces() => new[] { Surface("Player", true), Surface("Enemy", true), Surface("Prop", true), Surface("Wall", false), Surface("Ground", false) };

    // What Unity's serializer does for the game's components: no serialized string, array, list or curve is null.
    static void Serialize(GameObject root)
    {
        // The inner loop climbs the base types while they belong to the same assembly as GAME, and
        // DeclaredOnly makes it visit each field once, in the type that declares it, which also
        // reaches the private fields of base classes.
        foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
            for (var t = c.GetType(); t.Assembly == typeof(GAME).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    // Skips readonly fields, NonSerialized fields, non-public fields without
                    // SerializeField, and any field that already has a value.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
                    // Any other field type, such as a reference to a component or prefab, is left
                    // null.
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft == typeof(AnimationCurve) || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
    }

    // ---------------------------------------------------------------- prefabs

    static void Effects()
    {
        // Built first, because fxSparks and fxBlood both take its DecalInfo.
        s_decal = Asset("Decal", g => g.Add<DecalInfo>());
        Prefab("fxSparks", g =>
        {
            g.Add<AudioSource>();
            // The spark effect returns to a pool after 0.5 seconds and plays the ricochet clip.
            g.Add<vfx_Particle>(v => { v.mDestroyMode = GameEntity.EntityDestroyMode.timedPool; v.mLifetime = 0.5f; v.SfxClips = new[] { Clip("sfx_ricochet") }; });
            // A layer mask of -1 means every layer; the decal is cast straight down, up to 2 units
            // away.
            g.Add<vfxDrawDecal>(d => { d.m_Direction = Vector3.down; d.m_Layers = -1; d.m_Distance = 2; d.MyDecalInfo = s_decal.GetComponent<DecalInfo>(); });
        });
        Prefab("fxBlood", g =>
        {
            g.Add<AudioSource>();
            g.Add<vfx_Particle>(v => { v.mDestroyMode = GameEntity.EntityDestroyMode.timedPool; v.mLifetime = 0.5f; });
            g.Add<vfxSplashDecal>(d => { d.m_Layers = -1; d.m_Distance = 2; d.m_SplatCount = 3; d.MyDecalInfo = s_decal.GetComponent<DecalInfo>(); });
        });
        // The blast is destroyed after one second; broken targets and barrels spawn it as their
        // death object.
        s_blast = Asset("Blast", g => { g.Add<GameEntity>(e => { e.mDestroyMode = GameEntity.EntityDestroyMode.timedDestroy; e.mLifetime = 1; }); });

        // Bullets live 2 seconds and can hit every layer except Ignore Raycast and AI, the layer
        // the aim-assist helper is on.
        s_bullet = Prefab("Bullet", g => g.Add<PSK_Projectile>(p => { p.Lifetime = 2; p.potentialTargets = ~Mask(2, AI); p.TagSpecificInfo = Surfaces(); }));
        Prefab("Rocket", g =>
        {
            g.Add<PSK_Projectile>(p => { p.Lifetime = 4; p.potentialTargets = ~Mask(2, AI); p.TagSpecificInfo = Surfaces(); });
            g.Add<PSK_AreaOfEffectDamage>(a =>
            {
                // The splash damages players and props within 5 units, and objects tagged Wall
                // block it.
                a.Radius = 5; a.potentialTargets = Mask(Players, Props); a.affectedLayers = ~Mask(2, AI); a.m_BlockingTags = new[] { "Wall" };
                // The curve falls in a straight line from 1 at time 0 to 0 at time 1, so it gives
                // 0.5 at its midpoint.
                a.DamageFalloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
            });
        });

        Prefab("hudHitIndicator", g =>
        {
            // An arrow turned towards the attacker (no shader), faded by its canvas group: a UI element.
            g.Add<RectTransform>();
            var group = g.Add<CanvasGroup>();
            // Not a waypoint marker; the indicator is turned through the group's fade and the
            // forward camera offset.
            g.Add<UiHudHitIndicator>(h => { h.isWaypoint = false; h.canvasGroup = group; h.cameraOffset = Vector3.forward; });
            Img(g.transform, "Arrow");
        });

        s_aimHelper = Asset("AimAssistHelper", g =>
        {
            g.layer = AI;
            // Raises the helper one unit, and its trigger box is centred there.
            g.transform.localPosition = Vector3.up;
            // Wide enough to catch a player whose spawn jitter (up to 1 either way) put it off the line of sight.
            Box(g, new Vector3(4.5f, 2.5f, 4.5f), default, true);
            g.Add<SC_AimAssistHelper>();
        });

        s_tag = Asset("CharacterTag", g =>
        {
            g.Add<CanvasGroup>();
            // The name, health bar and pointer are all children of the tag object.
            g.Add<UiCharacterTag>(t => { t.refLabel = Label(g.transform, "Name"); t.refHpBar = Img(g.transform, "Hp"); t.refPointer = Img(g.transform, "Pointer"); });
        });

        s_demoBeam = Asset("DemoBeam", g =>
        {
            g.Add<LineRenderer>();
            // Targets every layer but only knows the Prop surface; it deals 10 damage per hit,
            // repeating on a 0.1 setting, and bounces up to 2 times within 40 units.
            g.Add<PSK_Beam>(b => { b.Damage = 10; b.RepeatHitPerSecond = 0.1f; b.MaxLength = 40; b.MaxBounce = 2; b.potentialTargets = -1; b.DefaultEnergy = 1; b.TagSpecificInfo = new[] { Surface("Prop", true) }; });
            // Each beam lives 0.2 seconds.
            g.Add<GameEntity>(e => { e.mDestroyMode = GameEntity.EntityDestroyMode.timedDestroy; e.mLifetime = 0.2f; });
        });
        s_demoTarget = Asset("Target", g =>
        {
            // On the Props layer and tagged Prop, so bullets hitting it use the Prop surface
            // entry: damage with sparks.
            g.tag = "Prop"; g.layer = Props;
            // A box 2 tall with its centre one unit up, so it stands on the ground from y 0 to y
            // 2.
            var box = Box(g, new Vector3(1, 2, 1), Vector3.up);
            // After 30 damage the box collider is turned off, s_blast is spawned, and the object
            // is removed 0.5 seconds later.
            g.Add<PSK_DamageableObject>(d => { d.HealthPoints = 30; d.CollidersToDisable = new Collider[] { box }; d.deathInstantiation = s_blast; d.DestroyDelay = 0.5f; });
        });
    }

    /// <summary>
    /// Loaded from "Weapons/&lt;name&gt;"; the SKU is the lowercased name, so Sniper becomes
    /// "weap_sniper", the string the shop's BuySniper button sends.
    /// </summary>
    static void Weapon<T>(string name, int priority, Action<T> set) where T : Weapon => Prefab("Weapons/" + name, g =>
    {
        g.Add<AudioSource>();
        g.Add<ShopItem>(s => { s.SKU = "weap_" + name.ToLower(); s.Priority = priority; s.Name = name; });
        // The shared defaults are set before set(w), so a weapon's own action can override them,
        // as the rifle and the bat do with their ranges.
        g.Add<T>(w => { w.sfxReady = Clip("sfx_ready"); w.sfxReload = Clip("sfx_reload"); w.MinEffectiveRange = 6; w.MaxEffectiveRange = 40; set(w); });
        // The projectile origin and the muzzle effect both sit 0.8 units in front of the weapon.
        Go("bulletOrigin", g.transform, new Vector3(0, 0, 0.8f));
        Go("Muzzle", g.transform, new Vector3(0, 0, 0.8f)).Add<ParticleSystem>();
    });

    static void Gun(string name, int priority, string projectile, float damage, float speed, float rpm, int clip, int pocket, Action<ProjectileWeapon> set = null) => Weapon<ProjectileWeapon>(name, priority, w =>
    {
        w.ProjectileName = projectile; w.Damage = damage; w.ProjectileSpeed = speed; w.RoundsPerMin = rpm;
        // A full clip to begin with; the pocket limit is twice the starting pocket (AssaultRifle:
        // 90 rounds carried, at most 180), and the shot clip is "sfx_" plus the lowercased name.
        w.clipSize = w.ammoClip = clip; w.AmmoPocket = pocket; w.AmmoPocketLimit = 2 * pocket; w.sfxShot = new[] { Clip("sfx_" + name.ToLower()) };
        set?.Invoke(w);
    });

    static void Characters()
    {
        // Resources.LoadAll keeps name order: the first weapon is the default one (and the bots').
        Gun("AssaultRifle", 1, "Bullet", 15, 80, 300, 30, 90, w => { w.MinEffectiveRange = 8; w.MaxEffectiveRange = 25; });
        Weapon<MeleeWeapon>("Bat", 3, w =>
        {
            // A melee weapon with infinite ammo: one 40-damage attack per second, used only from
            // 1.5 to 2 units away.
            w.AttacksPerMinute = 60; w.InfiniteAmmo = true; w.Damage = 40; w.MinEffectiveRange = 1.5f; w.MaxEffectiveRange = 2; w.sfxAttack = new[] { Clip("sfx_swing") };
            // The swing box sits one unit ahead of the weapon and half a unit below it; it is a
            // trigger that deals damage for 0.2 seconds.
            var swing = Go("Swing", w.transform, new Vector3(0, -0.5f, 1));
            Box(swing, new Vector3(1.5f, 2, 2), default, true);
            swing.Add<PSK_ColliderDamage>(d => { d.Lifetime = 0.2f; d.TagSpecificInfo = Surfaces(); d.m_HitSfx = Clip("sfx_thud"); });
            swing.Add<AudioSource>();
        });
        // Each shot fires 3 bullets 0.08 seconds apart, at half the assault rifle's rounds per
        // minute.
        Gun("BurstRifle", 4, "Bullet", 15, 80, 150, 24, 72, w => { w.BulletsPerShot = 3; w.DelayPerShot = 0.08f; });
        // A clip of one rocket with 6 in the pocket, so 12 at most.
        Gun("Launcher", 2, "Rocket", 60, 25, 60, 1, 6);
        // The sniper can zoom the field of view to 20, and it is marked ServerSide.
        Gun("Sniper", 2, "Bullet", 90, 150, 40, 5, 20, w => { w.ServerSide = true; w.CanSnipe = true; w.ZoomFieldOfView = 20; });

        // The foreach variable is a new one on each pass, so each lambda keeps its own name,
        // however late Host runs it.
        foreach (var name in new[] { "Commando", "Scout" })
            Prefab("Characters/" + name, g =>
            {
                // The SKUs are "char_commando" and "char_scout".
                g.Add<ShopItem>(s => { s.SKU = "char_" + name.ToLower(); s.Name = name; s.Priority = 1; });
                // The tag point is 2 units up, at the top of the 2-unit body box that Combatant
                // adds.
                g.Add<CharacterAvatar>(a => a.TagPoint = Go("Head", g.transform, new Vector3(0, 2, 0)).transform);
            });
        // The array order sets the indices the survival waves use.
        s_enemies = new[] { "Runner", "Zombie" }.Select(name => Prefab("Enemies/" + name, g =>
            g.Add<CharacterAvatar>(a => a.TagPoint = Go("Head", g.transform, new Vector3(0, 2, 0)).transform))).ToArray();

        Prefab("Character Player", g => Combatant<PlayerController>(g, "Player", p =>
        {
            p.MoveSpeed = 5;
            // The crosshair leaves out the AI layer, while the AimController below looks only at
            // that layer, where the aim-assist helper sits.
            p.CrosshairMask = ~Mask(2, AI);
            Go("AimController", g.transform).Add<AimController>(a => a.AimAssistCollisionMask = Mask(AI));
            g.Add<CycleWeaponsOnInput>();
        }));
        // Bots use the same setup as the player, so they share the Players layer, but are tagged
        // Enemy, with 60 health and speed 3.
        Prefab("Character Enemy", g => Combatant<BotController>(g, "Enemy", b => { b.MaxHP = 60; b.MoveSpeed = 3; }));
    }

    // A networked combatant: its view, a body collider that is its own hitbox, the eyes that hold the
    // weapon, and the animator states whose events finish reloads and weapon uses.
    static void Combatant<T>(GameObject g, string tag, Action<T> set) where T : Character
    {
        // The tag picks the surface entry, so Player and Enemy both bleed and take damage; both
        // kinds use layer 9, the one in GameManager's MaskPlayers.
        g.tag = tag;
        g.layer = Players;
        g.Add<PhotonView>();
        // The same 1 by 2 by 1 box, centred one unit up, as the demo target.
        Box(g, new Vector3(1, 2, 1), Vector3.up);
        g.Add<HitBox>();
        var anim = g.Add<Animator>();
        // A 1.5-second Reload state whose speed follows ReloadMultiplier; leaving the state sends
        // OnReloadComplete.
        anim.AddState("Reload", 1.5f, "ReloadMultiplier", new AnimatorEventOnExit { Method = "OnReloadComplete" });
        // A 0.25-second Use state with no speed parameter; leaving it sends OnUseWeapon.
        anim.AddState("Use", 0.25f, null, new AnimatorEventOnExit { Method = "OnUseWeapon" });
        // The eyes at 1.6 units are the bullet origin; set runs last, so each character type can
        // change these fields.
        g.Add<T>(c => { c.MyAnimator = anim; c.BulletOrigin = Go("Eyes", g.transform, new Vector3(0, 1.6f, 0)).transform; c.prefCharacterTag = s_tag; set(c); });
    }

    /// <summary>
    /// The text label is a child of the banner and is handed to its BannerOverlay.
    /// </summary>
    static GameObject Banner(string name, string text) => Asset(name, g => g.Add<BannerOverlay>(b => b.mText = Label(g.transform, "Text", text)));

    static void Menus()
    {
        // This banner starts with no text, while the other two have fixed words.
        s_banner = Banner("ObjectiveBanner", "");
        s_victory = Banner("VictoryBanner", "VICTORY!");
        s_failed = Banner("FailedBanner", "DEFEATED");
        s_overlayDM = Asset("DeathMatchOverlay", g => Label(g.transform, "Goal", "Get 3 kills to win!"));
        s_overlaySurvival = Asset("SurvivalOverlay", g => Label(g.transform, "Goal", "Survive the waves!"));

        // Must exist before the summary overlay and the HUD scoreboard, which both use it as their
        // entry prefab.
        s_scoreRow = Asset("ScoreRow", g => { var img = g.Add<Image>(); g.Add<ToJOutline>(); g.Add<PlayerListEntry>(e => { e.img = img; e.mNameText = Label(g.transform, "Name"); e.mScoreText = Label(g.transform, "Score"); }); });
        s_logRow = Asset("KillLogRow", g => g.Add<LocalKillLogEntry>(e => { e.refMessage = Label(g.transform, "Message"); e.refScore = Label(g.transform, "Score"); }));
        s_killRow = Asset("RemoteLogRow", g => g.Add<Text>());
        s_summary = Asset("SummaryOverlay", g => { g.Add<EndOverlayP1>(); Go("Scores", g.transform).Add<PlayerListClone>(l => l.EntryPrefab = s_scoreRow); });

        s_popup = Asset("Popup", g =>
        {
            var p = g.Add<SE_UI_Popup>(p => { p.mTitle = Label(g.transform, "Title"); p.mDescription = Label(g.transform, "Description"); });
            // The OK button calls the popup's Close.
            Btn(g.transform, "OK", p, "Close");
        });
        s_pause = Asset("PauseMenu", g =>
        {
            var m = g.Add<MenuPaused>();
            Btn(g.transform, "Resume", m, "Resume");
            Btn(g.transform, "Quit", m, "Quit");
        });
        s_mobile = Asset("MobileControls", g =>
        {
            g.Add<ControlManager>();
            // Add returns the component, so .gameObject leads back to the object for the second
            // component.
            Go("TouchPad", g.transform).Add<Controls>(c => c.type = ControlMode.Touch).gameObject.Add<TouchPad>();
            Go("Tilt", g.transform).Add<Controls>(c => c.type = ControlMode.Tilt).gameObject.Add<TiltInput>();
        });

        // Mode buttons open the map list; a map button joins or creates a match there.
        s_picker = Asset("ModeSelection", g =>
        {
            var picker = g.Add<MenuChooseMode>();
            var modes = Go("Modes", g.transform);
            // The map list starts hidden, and the mode buttons' listeners show it.
            var maps = Go("Maps", g.transform, false);
            var chooser = maps.Add<MenuChooseMap>(m => m.ContentHolder = maps.transform);
            foreach (var type in new[] { GameType.DeathMatch, GameType.Survival })
            {
                var b = Btn(modes.transform, type.ToString());
                var gtb = b.gameObject.Add<GameTypeButton>(t => t.Type = type);
                // The three listeners run in the order added: pick the mode with this button's
                // GameTypeButton, show the map list, hide the mode list.
                b.onClick.AddPersistentListener(picker, "ChooseMode", gtb);
                b.onClick.AddPersistentListener(maps, "SetActive", true);
                b.onClick.AddPersistentListener(modes, "SetActive", false);
            }
            // An inactive template under the map list; its own Button calls ChooseMap with its own
            // MapButton, and the chooser gets it as prefMapButton.
            var template = Go("MapButton", maps.transform, false);
            var mb = template.Add<MapButton>(m => { m.refMapName = Label(template.transform, "Name"); m.refPlayerCount = Label(template.transform, "Players"); });
            template.Add<Button>().onClick.AddPersistentListener(chooser, "ChooseMap", mb);
            chooser.prefMapButton = template;
            // Cancel goes to the picker, not to the map list.
            Btn(g.transform, "Cancel", picker, "Cancel");
        });
    }

    // ---------------------------------------------------------------- scenes

    static GameMode Mode(GameType type, eVictoryCondition win, int goal, byte cap, bool respawn, GameObject overlay) => new GameMode
    {
        Name = type.ToString(), Type = type, TeamPlay = type == GameType.Survival, VictoryCondition = win, GoalScore = goal, PlayerCap = cap, AutoRespawn = respawn, RespawnTime = 3,
        ModeSpecificOverlay = overlay, ObjectiveBanner = s_banner, VictoryBanner = s_victory, FailedBanner = s_failed,
        SummaryOverlay = s_summary, SoundTrack = Clip("st_" + type.ToString().ToLower())
    };

    // The objects that live across scenes (GAME keeps its object): made by the first MainMenu load.
    static GAME Core()
    {
        // A second menu load gets the existing GAME.instance back, without building another root
        // or another set of managers.
        if (GAME.instance) return GAME.instance;
        var root = Go("GAME");
        var game = root.Add<GAME>(g =>
        {
            // Solo ends at 10 kills for one player; DeathMatch ends at 3 kills with up to 6
            // players; Survival is won on waves with up to 4 players and no auto-respawn, and Mode
            // makes it the only team mode.
            g.GameModes = new List<GameMode>
            {
                Mode(GameType.Solo, eVictoryCondition.Kills, 10, 1, true, null),
                Mode(GameType.DeathMatch, eVictoryCondition.Kills, 3, 6, true, s_overlayDM),
                Mode(GameType.Survival, eVictoryCondition.Waves, 0, 4, false, s_overlaySurvival),
            };
            // The only map offered in matches loads the Arena scene; the tutorial has its own
            // one-player map.
            g.Maps = new List<Map> { new Map { Name = "Arena", sceneName = Arena, MaxPlayers = 6 } };
            g.TutorialMap = new Map { Name = "Training", sceneName = Tutorial, MaxPlayers = 1 };
            g.mMobileControls = s_mobile; g.uiPause = s_pause; g.m_UiPopup = s_popup;
        });
        // All these managers live on the same root object as GAME.
        root.Add<NETWORK>(); root.Add<NetworkManager>(); root.Add<SETTINGS>(); root.Add<INVENTORY>(); root.Add<USER>(); root.Add<INFO>();
        root.Add<DEBUG>(); root.Add<SE_Monetization_Ads>(); root.Add<SE_Monetization_IAP>(); root.Add<FBmanager>(); root.Add<customTime>();
        // The looping music source and the UI source are children of the root, and AUDIO gets
        // both.
        var music = Go("Music", root.transform).Add<AudioSource>(a => a.loop = true);
        var ui = Go("UiAudio", root.transform).Add<AudioSource>();
        root.Add<AUDIO>(a => { a.mAudioSourceMusic = music; a.mAudioSourceGeneral = ui; a.StMainMenu = Clip("st_menu"); });
        var inter = Go("Intermission", root.transform);
        inter.Add<ScreenIntermission>();
        // The intermission screen's text is a child label.
        Label(inter.transform, "Text");
        return game;
    }

    // Every scene starts covered by its load screen until the scene hides it.
    static void LoadCover()
    {
        // A root of each scene; with alpha 1 it covers everything from the first frame.
        var g = Go("LoadScreen");
        var group = g.Add<CanvasGroup>(c => c.alpha = 1);
        // The load screen gets the same canvas group whose alpha was set.
        g.Add<LoadScreen>(l => l.mCanvasGroup = group);
    }

    static Camera MainCamera(Vector3 pos)
    {
        // Parentless, so pos is a world position; the MainCamera tag marks it as the scene's main
        // camera.
        var g = Go("Main Camera", null, pos, "MainCamera");
        g.Add<AudioListener>();
        return g.Add<Camera>();
    }

    static void BuildMenu()
    {
        // Runs first, so GAME, SETTINGS and the IAP component exist before the buttons below refer
        // to them.
        var game = Core();
        LoadCover();
        MainCamera(new Vector3(0, 1, -5));
        var root = Go("Menu");
        var t = root.transform;
        root.Add<Canvas>();
        var mm = root.Add<menuMain>();
        root.Add<MenuManager>(m => { m.prefModeSelection = s_picker; m.uiOnlineState = Label(t, "OnlineState"); });
        root.Add<UnityAdsOnLoad>();
        mm.inf_coins = Label(t, "Coins");
        mm.menObj_logo = Go("Logo", t);
        mm.menObj_character = Go("Character", t);
        // The character turns to a yaw of 180.
        mm.anm_rotateTo = mm.menObj_character.Add<RotateTo>(r => r.m_EndRotation = new Vector3(0, 180, 0));
        var general = mm.menObj_GeneralButtons = Go("GeneralButtons", t);
        // One slide is shared by two arrays: anm_moveTo also moves the logo, while
        // anm_moveTo_general moves only the buttons.
        var slide = general.Add<MoveTo>(m => m.m_EndPosition = new Vector3(0, 50, 0));
        mm.anm_moveTo = new[] { slide, mm.menObj_logo.Add<MoveTo>(m => m.m_EndPosition = new Vector3(0, 20, 0)) };
        mm.anm_moveTo_general = new[] { slide };

        var g = general.transform;
        // Play calls the persistent GAME, not the menu.
        Btn(g, "Play", game, "Play");
        Btn(g, "Shop", mm, "Goto_Shop");
        Btn(g, "Options", mm, "Goto_Options");
        Btn(g, "Weapons", mm, "Goto_Weapons");
        Btn(g, "Characters", mm, "Goto_CharSelect");
        Btn(g, "Challenges", mm, "Goto_Challenges");
        Btn(g, "FreeCoins", mm, "OnAdWatched");
        Btn(g, "CustomMatch", mm, "Goto_CustomMatch");
        Btn(g, "MapSelection", mm, "Goto_MapSelection");
        Btn(g, "StoreLink", mm, "Goto_Playstore");
        Btn(g, "OtherGameLink", mm, "Goto_CuteLink");

        var page = mm.menPage_Challenges = Page(t, "ChallengesPage");
        // The page itself is passed as Goto_MainMenu's argument.
        Btn(page.transform, "CloseChallenges", mm, "Goto_MainMenu", page);
        page = mm.menPage_CharSelect = Page(t, "CharactersPage");
        Btn(page.transform, "CloseCharacters", mm, "Goto_MainMenu", page);
        Btn(page.transform, "CloseRoster", mm, "CloseRoster");
        Btn(page.transform, "LastMenu", mm, "Goto_LastMenu", page);
        // The custom match page fades in and out through its canvas group.
        page = mm.menPage_CustomMatch = Page(t, "CustomMatchPage");
        // The canvas group is added before AlphaTo.
        page.Add<CanvasGroup>();
        mm.anm_alphaTo_customMenu = page.Add<AlphaTo>();
        Btn(page.transform, "ToMapSelection", mm, "CustomToMapSelection");
        Btn(page.transform, "CloseCustomMatch", mm, "CustomToMain");
        page = mm.menPage_MapSelection = Page(t, "MapSelectionPage");
        Btn(page.transform, "BackToCustom", mm, "MapSelectionToCustom");
        page = mm.menPage_Weapons = Page(t, "WeaponsPage");
        page.Add<weaponMenu>();
        Btn(page.transform, "CloseWeapons", mm, "CloseWeapons");
        page = mm.menPage_Shop = Page(t, "ShopPage");
        page.Add<shopMenu>();
        var iap = game.GetComponent<SE_Monetization_IAP>();
        // The argument matches the SKU that Weapon gives the Sniper prefab.
        Btn(page.transform, "BuySniper", iap, "Purchase", "weap_sniper");
        Btn(page.transform, "CloseShop", mm, "ShopToMain");
        page = mm.menPage_Options = Page(t, "OptionsPage");
        var settings = game.GetComponent<SETTINGS>();
        // Fixed float arguments: master volume 0.2, look sensitivity 1.
        Btn(page.transform, "VolumeLow", settings, "SetMasterVolume", 0.2f);
        Btn(page.transform, "SensitivityHigh", settings, "SetLookSensitivity", 1f);
        Btn(page.transform, "CloseOptions", mm, "CloseOptions");

        var reward = Page(t, "Reward");
        // The reward popup starts hidden like every page, and its close button passes the popup
        // object.
        mm.menObj_rewardCoins = reward.Add<popup_reward>(p => p._strAmount = Label(reward.transform, "Amount"));
        Btn(reward.transform, "CloseReward", mm, "CloseReward", reward);
    }

    // A match scene: the managers, the HUD, the level with spawn spots, hazards, pickups and props.
    static void BuildMatch(bool tutorial)
    {
        LoadCover();
        // A higher camera than the menu's, looking at the level from behind.
        var cam = MainCamera(new Vector3(0, 10, -20)).gameObject;
        cam.Add<optimization_Culling>();
        // Underwater fog starts below y -1.
        cam.Add<SE_FX_CameraUnderwater>(u => { u.m_WaterY = -1; u.m_UnderwaterFogDensity = 0.1f; });

        var gmObj = Go("GameManager");
        // Fixed network view ids: 1 for the game manager, 2 for survival, 10 and up for the
        // pickups, so none repeat.
        View(gmObj, 1);
        var gm = gmObj.Add<GameManager>(m =>
        {
            m.AimAssistHelper_Normal = s_aimHelper; m.MaskPlayers = Mask(Players);
            m.uiSfx_hitmarker = Clip("ui_hitmarker"); m.uiSfx_gotWeap = Clip("ui_weapon");
        });
        gmObj.Add<MessagesManager>(); gmObj.Add<VfxManager>(); gmObj.Add<DecalManager>(); gmObj.Add<BotsManager>();

        var survival = Go("SurvivalManager");
        View(survival, 2);
        // Wave 1 sends 2 enemies, 1 at a time, taking Zombie (index 1) with chance 3 against
        // Runner's 1; wave 2 sends only Runners, 3 in all, 2 at a time.
        survival.Add<SurvivalManager>(s => s.Waves = new[]
        {
            new SurvivalWave { WaveDescription = "Wave 1", TotalEnemies = 2, MaxActiveMonsters = 1, PossibleEnemies = new[] { new SurvivalEnemy { prefab = s_enemies[1], chance = 3 }, new SurvivalEnemy { prefab = s_enemies[0], chance = 1 } } },
            new SurvivalWave { WaveDescription = "Wave 2", TotalEnemies = 3, MaxActiveMonsters = 2, PossibleEnemies = new[] { new SurvivalEnemy { prefab = s_enemies[0], chance = 1 } } },
        });

        Hud(gm, tutorial);

        // The level: a walled floor, cover, spawn spots round the middle.
        var level = Go("Level").transform;
        // The tutorial floor is 30 units wide and the arena floor 60.
        float size = tutorial ? 30 : 60;
        // The ground is one unit thick and centred at y -0.5, so its top is at y 0.
        Box(Go("Ground", level, new Vector3(0, -0.5f, 0), "Ground"), new Vector3(size, 1, size));
        for (int i = 0; i < 4; i++)
        {
            // Turns (0, 2, size/2) by 0, 90, 180 and 270 degrees; with size 60 that gives walls at
            // z 30, x 30, z -30 and x -30.
            var side = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 2, size / 2);
            // Even walls run along x and odd ones along z; at a height of 4, centred at y 2, each
            // stands from the ground up to 4.
            Box(Go("Wall" + i, level, side, "Wall"), i % 2 == 0 ? new Vector3(size, 4, 1) : new Vector3(1, 4, size));
        }
        // A low wall 6 units east of the centre; its Wall tag makes bullets spark off it and
        // blocks rocket splash.
        Box(Go("Cover", level, new Vector3(6, 1, 0), "Wall"), new Vector3(4, 2, 1));
        // Two spawn spots face each other across the middle, so two players start eye to eye, and
        // near enough for the aim assist's reach (25). In Survival the bots take the other spot, so there it
        // lies beyond their rifle's reach (25): a bot walks into range, as the player's aim assist turns to it.
        var mode = GAME.instance ? GAME.instance.CurrentMode : null;
        // GAME.instance may be missing, in which case the non-Survival cap of 12 is used; arena:
        // min(20, 20 or 12), tutorial: min(10, …) = 10 always.
        float spawn = Mathf.Min(size / 3, mode != null && mode.Type == GameType.Survival ? 20 : 12);
        for (int i = 0; i < 2; i++)
            Go("Spawn" + i, level, new Vector3(0, 0, (i * 2 - 1) * spawn), "Respawn").transform.LookAt(Vector3.zero);

        // Hazards: a pit that hurts every second, spikes that hurt once, a laser along the east wall.
        Go("Pit", level, new Vector3(-size / 3, 0, 0)).Add<DamageZone>(d => { d.Damage = 10; d.RepeatRate = 1; d.DeathName = "fell into the pit"; Box(d.gameObject, new Vector3(4, 2, 4), Vector3.up, true); });
        // Spikes set no RepeatRate, unlike the pit.
        Go("Spikes", level, new Vector3(size / 3, 0, 0)).Add<DamageZone>(d => { d.Damage = 25; d.DeathName = "was impaled"; Box(d.gameObject, new Vector3(2, 2, 2), Vector3.up, true); });
        // Near the corner of the east and south walls: (28, 1, -28) on the 60-unit floor.
        var laser = Go("Laser", level, new Vector3(size / 2 - 2, 1, -size / 2 + 2));
        laser.Add<LineRenderer>();
        // The beam is as long as the floor is wide, and it hits only the Default and Players
        // layers.
        laser.Add<PSK_Beam>(b => { b.Damage = 5; b.RepeatHitPerSecond = 0.5f; b.MaxLength = size; b.potentialTargets = Mask(0, Players); b.DefaultEnergy = 1; b.TagSpecificInfo = Surfaces(); });

        // Pickups on the way from each spawn spot to the middle (networked through their views), and a
        // point in the middle that bots defend.
        int id = 10;
        // ahead is the distance from the spawn spot towards the middle; with spawn 12 the crates
        // are at z ±8, the coins at ±6 and the health packs at ±4, and DefencePoint's 99 puts it
        // at z 0.
        foreach (var (name, type, amount, ahead) in new[] { ("WeaponCrate", pickupType.Weapon, 0f, 4), ("Coins", pickupType.Coin, 10f, 6), ("HealthPack", pickupType.Health, 50f, 8), ("DefencePoint", pickupType.AttackPoint, 0f, 99) })
            for (int side = -1; side <= 1; side += 2)
            {
                // A pickup further ahead than the spawn distance goes at the centre instead of
                // past it.
                var p = Go(name, level, new Vector3(0, 0, ahead > spawn ? 0 : side * (spawn - ahead)));
                // Seven pickups in all (three types on two sides, plus one point) take ids 10 to
                // 16.
                View(p, id++);
                p.Add<Rigidbody>();
                // The defence point gets no trigger sphere; the other pickups get a trigger of
                // radius 1 centred one unit up.
                if (type != pickupType.AttackPoint) p.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 1; c.center = Vector3.up; });
                var visual = Go("Visual", p.transform);
                Box(visual, Vector3.one, Vector3.up);
                p.Add<pickupScript>(s => { s.Class = type; s.Amount = amount; s.RespawnTime = 10; s.PlacedOnMap = true; s.VisualObj = visual; });
                // Leaving after the first side gives one defence point at the centre, not two.
                if (type == pickupType.AttackPoint) break;
            }

        // Props: barrels that break, details kept only on Ultra or made plain on Low, editor-only helpers.
        for (int i = 0; i < 2; i++)
        {
            // Barrels at x -3 and x 3, tagged Prop on the Props layer, so bullets spark off them
            // and the rocket splash can reach them.
            var barrel = Go("Barrel" + i, level, new Vector3(-3 + 6 * i, 0, 3), "Prop", Props);
            var box = Box(barrel, new Vector3(1, 1.5f, 1), new Vector3(0, 0.75f, 0));
            barrel.Add<PSK_DamageableObject>(d => { d.HealthPoints = 30; d.CollidersToDisable = new Collider[] { box }; d.deathInstantiation = s_blast; d.DestroyDelay = 0.5f; });
        }
        // Grass is marked destroy and the rock gets a basic material, matching the two graphics
        // options in the comment above.
        Go("Grass", level, new Vector3(2, 0, -4), "Untagged", Props).Add<option_adaptGraphicsMode>(o => o.destroy = true);
        Go("Rock", level, new Vector3(-2, 0, -4), "Untagged", Props).Add<option_adaptGraphicsMode>(o => o.basicMaterial = new Material { name = "Basic" }).gameObject.Add<MeshRenderer>();
        // Both helpers get a MeshRenderer for their marker to act on.
        Go("SpawnMarker", level).Add<MeshRenderer>().gameObject.Add<VisibleOnlyInEditor>();
        Go("NavPath", level).Add<MeshRenderer>().gameObject.Add<NavMeshPathway>();
        Go("WebGLNotice", level).Add<ToggleIfWebGL>();
    }

    static void Hud(GameManager gm, bool tutorial)
    {
        var root = Go("HUD");
        var t = root.transform;
        // Kept to hand to HudManager, which also gets the Hud child.
        var canvas = root.Add<Canvas>();
        root.Add<CanvasGroup>();
        var hudObj = Go("Hud", t);
        var h = hudObj.transform;
        root.Add<HudManager>(m => { m.HudCanvas = canvas; m.uiHud = hudObj; m.ShowCrosshairTargetName = true; });

        var cross = Go("Crosshair", h);
        cross.Add<Crosshair>(c =>
        {
            c.TargetLabel = Label(cross.transform, "Target"); c.CrosshairImage = Img(cross.transform, "Image");
            // The reloading display and the hit marker start inactive.
            c.mReloadingDisplay = Go("Reloading", cross.transform, false); c.HitMarker = Go("HitMarker", cross.transform, false); c.HitMarkerSfx = Clip("ui_hit");
        });
        // The scope starts hidden, with its ScaleTo disabled.
        var scope = Go("Scope", h, false);
        scope.Add<HudScope>(s => s.MyCrosshairImage = Img(scope.transform, "Reticle"));
        scope.Add<ScaleTo>(s => s.enabled = false);
        var bar = Go("HealthBar", h);
        bar.Add<CanvasGroup>();
        bar.Add<HealthBar>(b => { b.mHealthBar = Img(bar.transform, "Fill"); b.mHealthValue = Label(bar.transform, "Value"); b.mHealAnimation = Img(bar.transform, "Flash").gameObject.Add<FadeTo>(); });

        gm.hud_obj_hitmarker = Go("Hitmarker", h, false);
        var heal = Img(h, "Heal").gameObject;
        // The heal effect's ScaleTo starts disabled, the same as the scope's.
        gm.anm_scale_heal = heal.Add<ScaleTo>(s => s.enabled = false);
        gm.anm_fade_heal = heal.Add<FadeTo>();

        // The live scoreboard uses the same row prefab as the end-of-match summary.
        Go("Scoreboard", t).Add<PlayerListReal>(l => l.EntryPrefab = s_scoreRow);
        Go("LocalKillLog", t).Add<LocalKillLog>(l => l.LogObject = s_logRow);
        Go("RemoteKillLog", t).Add<RemoteKillLog>(l => l.LogObject = s_killRow);
        Btn(t, "Pause", gm, "TogglePause");
        Btn(t, "Roster", gm, "Goto_RosterMenu");
        // Tutorial only; if GAME.instance is null, Btn adds no listener.
        if (tutorial) Btn(t, "FinishTutorial", GAME.instance, "CompleteTutorial");

        var countdown = Go("Countdown", t);
        countdown.Add<UiCountdown>(c => { c.mLabel = Label(countdown.transform, "Label"); c.mCountdown = Label(countdown.transform, "Time"); });
        var objective = Go("Objective", t);
        objective.Add<UiObjectiveBanner>(o => { o.mMessage = Label(objective.transform, "Message"); o.mTypeSound = Clip("ui_type"); });
        var progress = Go("Progress", t);
        progress.Add<UiProgressBar>(p => { p.MaxValue = 100; p.mBar = Img(progress.transform, "Bar"); p.mDifferenceBar = Img(progress.transform, "Difference"); p.mText = Label(progress.transform, "Value"); });
        var dots = Go("LoadingDots", t);
        // Three dots, Dot0 to Dot2, all starting inactive.
        dots.Add<UiSequentialToggle>(s => s.mItems = Enumerable.Range(0, 3).Select(i => Go("Dot" + i, dots.transform, false)).ToArray());
    }

    // The projectile system kit's demo: a launcher that turns to the cursor and fires the selected weapon.
    static void BuildDemo()
    {
        // Looks from behind and above, towards the targets' row.
        MainCamera(new Vector3(0, 6, -8)).transform.LookAt(new Vector3(0, 0, 10));
        Go("DecalManager").Add<DecalManager>();
        Box(Go("Ground", null, new Vector3(0, -0.5f, 0), "Ground"), new Vector3(60, 1, 60));
        // Instantiate does not go through Go, so these three copies, at x -4, 0 and 4, are not
        // added to s_roots.
        for (int i = 0; i < 3; i++) Object.Instantiate(s_demoTarget, new Vector3(-4 + 4 * i, 0, 12), Quaternion.identity);
        // Given s_demoTarget as its Prefab and a 5-second spawnDelay.
        Go("Spawner", null, new Vector3(8, 0, 14)).Add<psk_demo_repeatSpawner>(s => { s.Prefab = s_demoTarget; s.spawnDelay = 5; });

        var labels = Go("Labels");
        labels.Add<Canvas>();
        var launcher = Go("Launcher", null, new Vector3(0, 1, 0));
        // A vertical offset of one unit.
        launcher.Add<psk_demo_lookAt>(l => l.verticalOffset = 1);
        launcher.Add<psk_demo_weaponManager>(m => { m.WeaponName = Label(labels.transform, "WeaponName"); m.Description = Label(labels.transform, "Description"); });
        // Each tuple becomes one child weapon: Laser fires s_demoBeam every 0.3 s, Rifle one
        // bullet every 0.1 s, Scatter 5 bullets every 0.8 s.
        foreach (var (name, desc, delay, count, prefab) in new[] { ("Laser", "A beam that bounces once", 0.3f, 1, s_demoBeam), ("Rifle", "Fast projectiles", 0.1f, 1, s_bullet), ("Scatter", "Five projectiles at once", 0.8f, 5, s_bullet) })
            Go(name, launcher.transform).Add<psk_demo_simpleWeapon>(w => { w.projectileName = name; w.projectileDescription = desc; w.TimeBetweenShots = delay; w.Count = count; w.PSKProjectilePrefab = prefab; });
    }
}
