using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PhotonServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One static engine world: each test starts it afresh, captures what it prints and drives it like the example.
public abstract class GameTest : IDisposable
{
    static readonly TextWriter s_console = Console.Out;
    readonly StringWriter m_out = new StringWriter();
    bool m_server;

    protected GameTest()
    {
        Console.SetOut(m_out);
        Host.Reset();
        AudioSource.Played.Clear();
        AudioListener.volume = 1;
        GameManager.AllPickups.Clear();
        GlobalVals.aimAssist_potentialTargets.Clear();
        ModeManager.currentGameMode = null;
        GAME.IsQuitting = false;
        PhotonNetwork.SimulatedPing = 30;
        World.Register();
    }

    public virtual void Dispose()
    {
        Host.Reset();
        if (m_server) RelayServer.Stop();
        Console.SetOut(s_console);
    }

    protected string Printed => m_out.ToString();

    protected static void Run(params string[] lines) { foreach (var l in lines) Commands.Run(l); }

    protected static T Find<T>(string name = null) where T : Component =>
        Object.FindObjectsOfType<T>().FirstOrDefault(c => name == null || c.name == name);

    protected static bool Exists(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy);

    protected static void Menu(bool tutorialDone = true)
    {
        if (tutorialDone) PlayerPrefs.SetInt("tutComplete", 1);
        Run("scene MainMenu", "wait 0.5");
    }

    // An offline match on the Arena, as a player without LAN starts one.
    protected static PlayerController Match(string mode = "DeathMatch")
    {
        Menu();
        Run("net offline", "click Play", "wait 0.5", "click " + mode, "click Arena", "wait 1");
        return PlayerController.instance;
    }

    protected void Server()
    {
        var s = PhotonNetwork.PhotonServerSettings;
        if (!RelayServer.Answers(s.ServerAddress, s.ServerPort)) { RelayServer.Start(s.ServerAddress, s.ServerPort); m_server = true; }
    }

    // Runs frames until the condition holds or the time (game seconds; wall clock while a server is in use) is up.
    protected static bool Until(Func<bool> done, float seconds = 5, float step = 0.1f)
    {
        var clock = Stopwatch.StartNew();
        for (int f = 0; Host.RealTime ? clock.Elapsed.TotalSeconds < seconds : f < seconds * 60; f += Math.Max(1, (int)Math.Round(step * 60)))
        {
            if (done()) return true;
            if (Host.RealTime && step < 0.05f) System.Threading.Thread.Sleep(16);
            Commands.Frames(step);
        }
        return done();
    }

    // A bot of the enemies' team standing still where the test puts it.
    protected static BotController Bot(Vector3 pos)
    {
        BotsManager.instance.enabled = false;
        var bot = PhotonNetwork.InstantiateSceneObject("Character Enemy", Vector3.zero, Quaternion.identity, 0, new object[] { 0, 0, (int)Team.Enemies }).GetComponent<BotController>();
        bot.transform.position = pos;
        return bot;
    }

    protected static Weapon Gun => PlayerController.instance.GetCurrentWeapon();

    protected static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(target, args);
}

// Player 2: the example in a child process on the same server, fed commands, its printed lines kept.
public sealed class Peer : IDisposable
{
    readonly Process m_proc;
    readonly List<string> m_lines = new List<string>();

    public Peer(params string[] lines)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        m_proc = Process.Start(info);
        m_proc.OutputDataReceived += (_, e) => { if (e.Data != null) lock (m_lines) m_lines.Add(e.Data); };
        m_proc.BeginOutputReadLine();
        Send(lines);
    }

    public void Send(params string[] lines) { foreach (var l in lines) m_proc.StandardInput.WriteLine(l); m_proc.StandardInput.Flush(); }

    public int Count(string text) { lock (m_lines) return m_lines.Count(l => l.Contains(text)); }

    public string Last(string text) { lock (m_lines) return m_lines.LastOrDefault(l => l.Contains(text)); }

    // Player 1 keeps playing while player 2 is awaited (to print the text more than `seen` times).
    public bool WaitFor(string text, float seconds = 15, int seen = 0)
    {
        var sw = Stopwatch.StartNew();
        while (Count(text) <= seen && sw.Elapsed.TotalSeconds < seconds) Commands.Frames(0.1f);
        return Count(text) > seen;
    }

    // The peer's `state` line once it shows the text.
    public string State(string text, float seconds = 10)
    {
        var sw = Stopwatch.StartNew();
        for (string s; sw.Elapsed.TotalSeconds < seconds; Commands.Frames(0.3f))
        {
            Send("state");
            Commands.Frames(0.2f);
            if ((s = Last("scene=")) != null && s.Contains(text)) return s;
        }
        return Last("scene=");
    }

    // Through the tutorial (its PlayerPrefs are its own) into the lobby's mode picker.
    public static Peer InLobby() => new Peer("click Play", "wait 2", "click FinishTutorial", "wait 1", "click Play", "wait 2");

    public void Dispose()
    {
        try { m_proc.Kill(true); m_proc.WaitForExit(5000); } catch (Exception) { }
        m_proc.Dispose();
    }
}
