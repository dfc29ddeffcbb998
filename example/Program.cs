using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using PhotonServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Plays the Unity editor's part from a terminal: builds the world, loads the start scene and runs typed commands.
public static class Program
{
    public static void Main(string[] args)
    {
        var settings = PhotonNetwork.PhotonServerSettings;
        if (!RelayServer.Answers(settings.ServerAddress, settings.ServerPort))
        {
            RelayServer.Start(settings.ServerAddress, settings.ServerPort);
            Commands.Hosting = true;
            Console.WriteLine("Server started on " + settings.ServerAddress + ":" + settings.ServerPort);
        }
        World.Register();
        Commands.Run("scene " + (args.Length > 0 ? args[0] : World.Loading));
        Commands.Frames(0.5f);
        // While a server is in use the game keeps running between typed commands, in step with the others.
        var lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        while (!lines.IsCompleted)
        {
            if (!lines.TryTake(out var line, Commands.ServerInUse ? 16 : Timeout.Infinite))
            {
                if (Commands.ServerInUse) Commands.Frames(0);
                continue;
            }
            if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
            if (!Commands.Run(line)) break;
        }
        RelayServer.Stop();
    }
}

// One command a line, '#' starts a comment. Run returns false once the session should end.
public static class Commands
{
    public const float FrameTime = 1f / 60f;

    public static bool Run(string line)
    {
        var a = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return true;
        try
        {
            switch (a[0])
            {
                case "click": Click(string.Join(" ", a.Skip(1))); break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                    Input.SetKey(key, true);
                    Frames(0);
                    Input.SetKey(key, false);
                    break;
                case "hold": Hold(a[1], F(a[2])); break;
                case "move": Controls().mMoveAxis = new Vector2(F(a[1]), F(a[2])); break;
                case "look": Controls().mLookAxis = new Vector2(F(a[1]), F(a[2])); break;
                case "mouse": Axes(("Mouse X", F(a[1])), ("Mouse Y", F(a[2]))); break;
                case "scroll": Axes(("Mouse ScrollWheel", F(a[1]))); break;
                case "cursor": Input.mousePosition = new Vector3(F(a[1]), F(a[2]), 0); break;
                case "wait": Frames(F(a[1])); break;
                case "focus": Host.Focus(a[1] == "on"); Frames(0); break;
                case "net": Application.internetReachability = a[1] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; break;
                case "ping": PhotonNetwork.SimulatedPing = int.Parse(a[1]); break;
                case "scene": SceneManager.LoadScene(a[1]); Frames(0); break;
                case "state": Console.WriteLine(State()); break;
                case "screen": Console.WriteLine(Screen()); break;
                case "quit": return false;
                default: Console.WriteLine("Unknown command: " + a[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
        {
            Console.WriteLine("Bad command '" + line.Trim() + "': " + e.Message);
        }
        return !Host.QuitRequested;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static ControlManager Controls() => ControlManager.instance ? ControlManager.instance : throw new InvalidOperationException("no controls in this scene");

    // The server's clock runs in real time, so while one is in use (or hosted here for the others) the frames follow the wall clock.
    // Once a connection ends they go on until the game has finished what that started: back at the menu.
    public static bool Hosting;
    static bool s_online;
    public static bool ServerInUse => s_online = Hosting || !PhotonNetwork.offlineMode && (PhotonNetwork.connected || PhotonNetwork.connecting)
        || s_online && GAME.instance && SceneManager.GetActiveScene().name != World.Menu;

    // Runs frames for that many seconds (at least one), calling each before every frame.
    public static void Frames(float seconds, Action each = null)
    {
        int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        var clock = Stopwatch.StartNew();
        for (int i = 0; i < n && !Host.QuitRequested; i++)
        {
            Host.RealTime = ServerInUse;
            double ahead = i * FrameTime * 1000 - clock.Elapsed.TotalMilliseconds;
            if (Host.RealTime && ahead > 0) Thread.Sleep((int)ahead);
            each?.Invoke();
            Host.Frame();
        }
    }

    static void Axes(params (string axis, float v)[] axes)
    {
        foreach (var (axis, v) in axes) Input.SetAxis(axis, v);
        Frames(0);
        foreach (var (axis, _) in axes) Input.SetAxis(axis, 0);
    }

    // ControlManager clears its button inputs every frame, so a hold sets them again before each one.
    static void Hold(string input, float seconds)
    {
        if (input == "mouse0")
        {
            Input.SetMouseButton(0, true);
            Frames(seconds);
            Input.SetMouseButton(0, false);
            return;
        }
        var c = Controls();
        Action set = input switch
        {
            "trigger" => () => c.mInputTrigger = true,
            "aim" => () => c.mInputAim = true,
            "reload" => () => c.mInputReload = true,
            "jump" => () => c.mInputJump = true,
            _ => throw new ArgumentException("hold trigger|aim|reload|jump|mouse0"),
        };
        Frames(seconds, () => { if (c) set(); });
    }

    // Presses the active button with that name, or else the one whose label reads it.
    public static bool Click(string name)
    {
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>();
        var b = buttons.FirstOrDefault(x => x.name == name) ?? buttons.FirstOrDefault(x => x.GetComponentsInChildren<Text>().Any(t => t.text == name));
        if (b == null)
        {
            Console.WriteLine("No button '" + name + "'. Buttons: " + string.Join(", ", buttons.Select(x => x.name).Distinct()));
            return false;
        }
        if (!b.Press()) Console.WriteLine("Button '" + name + "' is not interactable");
        Frames(0);
        return true;
    }

    // One line: the object name and text of every active, non-empty UI text.
    static string Screen() => string.Join(" | ", UnityEngine.Object.FindObjectsOfType<Text>()
        .Where(t => t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text)).Select(t => t.name + ": " + t.text.Replace("\n", " ")));

    // One line: scene, state, connection, room and players (* master), mode, map, coins, local player, breakable props.
    public static string State()
    {
        var game = GAME.instance;
        var room = PhotonNetwork.room;
        string players = room == null ? "-" : string.Join(",", PhotonNetwork.playerList.Select(p => p.ID + (p.IsMasterClient ? "*" : "") + (p.IsLocal ? "(me)" : "")));
        string s = string.Format("scene={0} state={1} net={2}{3} room={4} players={5} mode={6} map={7} coins={8}",
            SceneManager.GetActiveScene().name, game ? game.CurrentState.ToString() : "-", PhotonNetwork.connectionStateDetailed,
            PhotonNetwork.offlineMode ? "(offline)" : "", room == null ? "-" : room.Name, players,
            game && game.CurrentMode != null ? game.CurrentMode.Name : "-", game && game.CurrentMap != null ? game.CurrentMap.Name : "-", PlayerPrefs.GetInt("coins", 0));
        var me = PlayerController.instance;
        var w = me ? me.GetCurrentWeapon() : null;
        var p = me ? me.transform.position : Vector3.zero;
        s += !me ? " player=-" : string.Format(CultureInfo.InvariantCulture, " hp={0} weapon={1} ammo={2}/{3} kills={4} pos={5:F1},{6:F1},{7:F1}",
            me.MyHp, w ? w.GetComponent<ShopItem>().Name : "-", w ? w.ammoClip : 0, w ? w.AmmoPocket : 0, me.mKills, p.x, p.y, p.z);
        var props = UnityEngine.Object.FindObjectsOfType<PSK_DamageableObject>();
        return s + " props=" + (props.Length == 0 ? "-" : string.Join(",", props.Select(d => d.name + ":" + d.HealthPoints.ToString(CultureInfo.InvariantCulture))));
    }
}
