// Stand-in for PUN (Photon Unity Networking, classic): PhotonNetwork, the client of the relay in PhotonServer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using PhotonServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static int SimulatedPing = 30; // what GetPing answers; the host sets it
    public static bool autoJoinLobby = true, automaticallySyncScene, isMessageQueueRunning = true;
    /// <summary>
    /// Nothing in this stub reads it; in PUN it is how long the connection is kept after the
    /// application is paused.
    /// </summary>
    public static float BackgroundTimeout = 60f;
    public static readonly PhotonPlayer player = new PhotonPlayer { ID = -1, IsLocal = true };

    internal static readonly Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();
    internal static readonly Dictionary<int, object[]> s_data = new Dictionary<int, object[]>(); // while copying
    static readonly Dictionary<int, (GameObject go, int owner)> s_spawned = new Dictionary<int, (GameObject, int)>();
    static readonly Dictionary<(Type, string), List<MethodInfo>> s_methods = new Dictionary<(Type, string), List<MethodInfo>>();
    static readonly ConcurrentQueue<(TcpClient conn, object[] msg)> s_in = new ConcurrentQueue<(TcpClient, object[])>();
    static readonly List<(int frame, string name, object arg)> s_calls = new List<(int, string, object)>();
    static readonly List<PhotonPlayer> s_players = new List<PhotonPlayer>();
    static readonly Stopwatch s_clock = Stopwatch.StartNew();
    static TcpClient s_conn;
    static bool s_offline, s_connected, s_inLobby;
    static Room s_room;
    static RoomInfo[] s_roomList = new RoomInfo[0];
    static int s_masterId, s_lastId;
    static double s_serverTime, s_nextSerialize;
    static PhotonHandler s_handler;
    const string SceneKey = "curScn";

    static PhotonNetwork() { Wire.NewTable = () => new Hashtable(); }

    static bool Online => s_conn != null && s_room != null;

    public static bool offlineMode
    {
        get { return s_offline; }
        set
        {
            if (value == s_offline) return;
            if (value && s_conn != null) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            s_offline = value;
            Clear();
        }
    }

    public static bool connected => s_offline || s_connected;
    public static bool connecting => s_conn != null && !s_connected;
    public static ConnectionState connectionState => connected ? ConnectionState.Connected : connecting ? ConnectionState.Connecting : ConnectionState.Disconnected;
    public static ClientState connectionStateDetailed => inRoom ? ClientState.Joined : s_inLobby ? ClientState.JoinedLobby
        : connected ? ClientState.ConnectedToMaster : connecting ? ClientState.Connecting : ClientState.Disconnected;
    public static bool insideLobby => s_inLobby;
    public static bool inRoom => s_room != null;
    public static Room room => s_room;
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static PhotonPlayer[] playerList => s_room == null ? new[] { player } : s_players.ToArray();
    public static PhotonPlayer[] otherPlayers => s_players.Where(p => !p.IsLocal).ToArray();
    public static PhotonPlayer masterClient => s_room == null ? null : PhotonPlayer.Find(s_masterId);
    // Without a connection the client is the master of its own world, as in offline mode.
    public static bool isMasterClient => s_offline || !connected || (s_room != null && s_masterId == player.ID);
    // The server's clock (synchronised on connect); offline the game clock.
    public static double time => s_conn != null ? s_serverTime + s_clock.Elapsed.TotalSeconds : Time.time;
    public static int GetPing() => SimulatedPing;
    public static RoomInfo[] GetRoomList() => s_roomList;
    public static bool SendOutgoingCommands() => true; // messages leave at once

    /// <summary>
    /// PUN connects asynchronously to Photon's servers and uses gameVersion to keep versions apart.
    /// This stub blocks up to 2 seconds on a TCP connection to ServerAddress and ServerPort and
    /// ignores gameVersion. A failed connection still returns true and is reported through queued
    /// callbacks.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (s_conn != null) return false;
        offlineMode = false;
        Handler();
        var c = new TcpClient { NoDelay = true };
        try { if (!c.ConnectAsync(PhotonServerSettings.ServerAddress, PhotonServerSettings.ServerPort).Wait(2000)) throw new TimeoutException(); }
        catch (Exception)
        {
            c.Close();
            Queue("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            Queue("OnDisconnectedFromPhoton");
            return true;
        }
        s_conn = c;
        new Thread(() => Read(c)) { IsBackground = true }.Start();
        Send("hello", player.NickName);
        return true;
    }

    public static void Disconnect()
    {
        bool wasInRoom = s_room != null;
        if (s_offline) s_offline = false;
        else if (s_conn != null) { s_conn.Close(); s_conn = null; }
        else return;
        Clear();
        if (wasInRoom) Queue("OnLeftRoom");
        Queue("OnDisconnectedFromPhoton");
    }

    /// <summary>
    /// typedLobby is ignored here; PUN lists the room in that lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        var o = roomOptions ?? new RoomOptions();
        if (s_offline) return OfflineRoom(roomName ?? "offline room", o.MaxPlayers, o.CustomRoomProperties);
        return Ready("CreateRoom") && Send("create", roomName, (int)o.MaxPlayers, o.IsVisible, o.IsOpen, o.CustomRoomProperties, o.CustomRoomPropertiesForLobby, player.NickName);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (s_offline) return OfflineRoom("offline room", expectedMaxPlayers, null);
        return Ready("JoinRandomRoom") && Send("random", expectedCustomRoomProperties, (int)expectedMaxPlayers, player.NickName);
    }

    static bool Ready(string op)
    {
        bool ok = s_connected && s_room == null;
        if (!ok) Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations.");
        return ok;
    }

    static bool OfflineRoom(string name, int max, Hashtable props)
    {
        if (s_room != null) { Debug.LogError("In offline mode you still have to leave a room to enter another."); return false; }
        Handle(new object[] { "joined", name, 1, max, true, true, props, new object[] { 1, player.NickName }, 1, true });
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        return Online && isMasterClient && masterClientPlayer != null && Send("master", masterClientPlayer.ID);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        // PUN logs an error and returns null outside a room; this stub creates the object locally
        // even then and sends it only when Online. The group argument, which PUN uses for interest
        // groups, is ignored.
        return Spawn(prefabName, position, rotation, data, false);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (isMasterClient) return Spawn(prefabName, position, rotation, data, true);
        Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
        return null;
    }

    static GameObject Spawn(string prefabName, Vector3 pos, Quaternion rot, object[] data, bool sceneObject)
    {
        var prefab = Load(prefabName);
        if (prefab == null) return null;
        int[] ids = prefab.GetComponentsInChildren<PhotonView>(true).Select(v => AllocateViewID()).ToArray();
        if (Online) Send("inst", ids, prefabName, pos, rot, data, sceneObject);
        return Spawn(prefab, sceneObject ? 0 : player.ID, ids, pos, rot, data);
    }

    static GameObject Load(string prefabName)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) Debug.LogError("Failed to Instantiate prefab: " + prefabName);
        return prefab;
    }

    // Ids and owner are put on the prefab's views while it is copied (data is found by id), so they hold in Awake.
    static GameObject Spawn(GameObject prefab, int owner, int[] ids, Vector3 pos, Quaternion rot, object[] data)
    {
        var views = prefab.GetComponentsInChildren<PhotonView>(true);
        var saved = views.Select(v => (v.viewID, v.ownerId)).ToArray();
        GameObject go;
        try
        {
            for (int i = 0; i < views.Length && i < ids.Length; i++) { views[i].viewID = ids[i]; views[i].ownerId = owner; s_data[ids[i]] = data; }
            go = Object.Instantiate(prefab, pos, rot);
        }
        finally
        {
            for (int i = 0; i < views.Length; i++) (views[i].viewID, views[i].ownerId) = saved[i];
            foreach (int id in ids) s_data.Remove(id);
        }
        foreach (var v in go.GetComponentsInChildren<PhotonView>(true)) v.instantiationData = data;
        if (ids.Length > 0) s_spawned[ids[0]] = (go, owner);
        return go;
    }

    /// <summary>
    /// PUN refuses to network-destroy an object whose PhotonView isMine is false; here any client's
    /// call removes a spawned object on every client.
    /// </summary>
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        var v = targetGo.GetComponent<PhotonView>();
        if (v != null && s_spawned.Remove(v.viewID) && Online) Send("destroy", v.viewID);
        Object.Destroy(targetGo);
    }

    public static int AllocateViewID()
    {
        int baseId = Math.Max(1, player.ID) * 1000;
        for (int i = 0; i < 999; i++)
            if (!s_views.ContainsKey(baseId + (s_lastId = s_lastId % 999 + 1))) break;
        return baseId + s_lastId;
    }

    // A view placed in a scene gets the same id in every process: a hash of its path in the hierarchy.
    internal static int SceneViewID(Transform t)
    {
        uint h = 2166136261;
        for (; t != null; t = t.parent)
            foreach (char c in t.name + "/") h = (h ^ c) * 16777619;
        PhotonView v;
        for (int i = 0, id = (int)(h % 999) + 1; i < 999; i++, id = id % 999 + 1)
            if (!s_views.TryGetValue(id, out v) || v == null) return id;
        return 0;
    }

    internal static void SetRoomProperties(Hashtable props)
    {
        if (s_room == null || props == null) return;
        Merge(s_room.CustomProperties, props);
        if (Online) Send("props", props);
        Queue("OnPhotonCustomRoomPropertiesChanged", Copy(props));
    }

    static void Merge(Hashtable into, object from)
    {
        foreach (var kv in (IDictionary<object, object>)from)
            if (kv.Value == null) into.Remove(kv.Key); else into[kv.Key] = kv.Value;
    }

    static Hashtable Copy(object from)
    {
        var h = new Hashtable();
        if (from != null) Merge(h, from);
        return h;
    }

    // Sent first, then run here at once when this client is a target, as PUN does. A player-less owner is the master.
    internal static void RPC(PhotonView view, string method, PhotonTargets target, PhotonPlayer to, object[] args)
    {
        args = args ?? new object[0];
        var info = new PhotonMessageInfo(player, time, view);
        if (target == PhotonTargets.MasterClient) to = to ?? masterClient ?? player;
        if (to != null)
        {
            if (to.IsLocal) Exec(view, method, args, info);
            else if (Online) Send("rpc", to.ID, view.viewID, method, args, false);
            return;
        }
        string t = target.ToString();
        bool viaServer = Online && t.EndsWith("ViaServer");
        if (Online) Send("rpc", viaServer ? -1 : 0, view.viewID, method, args, t.Contains("Buffered"));
        if (!t.StartsWith("Others") && !viaServer) Exec(view, method, args, info);
    }

    // Every [PunRPC] method of that name on the view's object whose parameters fit; a last PhotonMessageInfo is optional.
    static void Exec(PhotonView view, string method, object[] args, PhotonMessageInfo info)
    {
        bool found = false;
        int n = args.Length;
        foreach (var mb in view.GetComponents<MonoBehaviour>())
            foreach (var m in Methods(mb.GetType(), method))
            {
                var ps = m.GetParameters();
                if (!Attribute.IsDefined(m, typeof(PunRPC), true) || (ps.Length != n && !(ps.Length == n + 1 && ps[n].ParameterType == typeof(PhotonMessageInfo)))) continue;
                var a = new object[ps.Length];
                for (int i = 0; i < n; i++)
                    a[i] = args[i] != null && ps[i].ParameterType.IsPrimitive && args[i].GetType() != ps[i].ParameterType ? Convert.ChangeType(args[i], ps[i].ParameterType) : args[i];
                if (ps.Length > n) a[n] = info;
                found = true;
                m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, a, null);
            }
        if (!found) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with the [PunRPC] property!");
    }

    static List<MethodInfo> Methods(Type type, string name)
    {
        List<MethodInfo> list;
        if (s_methods.TryGetValue((type, name), out list)) return list;
        list = new List<MethodInfo>();
        var seen = new HashSet<RuntimeMethodHandle>();
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && seen.Add(m.GetBaseDefinition().MethodHandle)) list.Add(m);
        return s_methods[(type, name)] = list;
    }

    static void Serialize(PhotonView view, PhotonStream stream, PhotonMessageInfo info)
    {
        foreach (var c in view.ObservedComponents)
            if (c != null)
                foreach (var m in Methods(c.GetType(), "OnPhotonSerializeView")) m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, new object[] { stream, info }, null);
    }

    // Callbacks reach every MonoBehaviour as Unity messages on a later frame.
    static void Queue(string name, object arg = null)
    {
        Handler();
        s_calls.Add((Time.frameCount, name, arg));
    }

    static void Handler()
    {
        if (s_handler != null) return;
        var go = new GameObject("PhotonMono");
        Object.DontDestroyOnLoad(go);
        s_handler = go.AddComponent<PhotonHandler>();
    }

    static void Fire(string name, object arg)
    {
        var seen = new HashSet<GameObject>();
        foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
            if (mb != null && seen.Add(mb.gameObject)) mb.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
    }

    static bool Send(params object[] msg)
    {
        try { if (s_conn != null) Wire.Send(s_conn.GetStream(), msg); }
        catch (Exception) { } // the reader notices the loss
        return true;
    }

    static void Read(TcpClient c)
    {
        try
        {
            object[] m;
            while ((m = Wire.Receive(c.GetStream())) != null) s_in.Enqueue((c, m));
        }
        catch (Exception) { }
        s_in.Enqueue((c, new object[] { "lost" }));
    }

    static void Clear()
    {
        s_connected = s_inLobby = false;
        s_room = null;
        s_players.Clear();
        s_spawned.Clear();
        s_roomList = new RoomInfo[0];
        s_masterId = 0;
        player.ID = -1;
        isMessageQueueRunning = true;
        while (s_in.TryDequeue(out _)) { }
    }

    // The handler is gone (Host.Reset): start again from nothing.
    internal static void Dropped()
    {
        s_conn?.Close();
        s_conn = null;
        s_offline = false;
        Clear();
        s_calls.Clear();
        s_views.Clear();
    }

    internal static void Tick()
    {
        (TcpClient conn, object[] msg) e;
        while (isMessageQueueRunning && s_in.TryDequeue(out e))
            if (e.conn == s_conn) Handle(e.msg);
        while (s_calls.Count > 0 && s_calls[0].frame < Time.frameCount)
        {
            var c = s_calls[0];
            s_calls.RemoveAt(0);
            Fire(c.name, c.arg);
        }
        // About ten times a second each owned view that observes components sends their values.
        double now = s_clock.Elapsed.TotalSeconds;
        if (!Online || s_players.Count < 2 || now < s_nextSerialize) return;
        s_nextSerialize = now + 0.1;
        foreach (var v in s_views.Values.ToArray())
        {
            if (v == null || !v.isMine || v.ObservedComponents.Count == 0) continue;
            var stream = new PhotonStream(true, null);
            Serialize(v, stream, new PhotonMessageInfo(player, time, v));
            if (stream.Count > 0) Send("ser", v.viewID, stream.m_data.ToArray());
        }
    }

    static void Handle(object[] m)
    {
        PhotonView view;
        switch ((string)m[0])
        {
            case "welcome":
                s_connected = true;
                s_serverTime = (double)m[1] - s_clock.Elapsed.TotalSeconds;
                s_inLobby = autoJoinLobby;
                Queue("OnConnectedToPhoton");
                Queue(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
                break;
            case "list":
                s_roomList = ((object[])m[1]).Cast<object[]>().Select(r => new RoomInfo
                    { Name = (string)r[0], CustomProperties = Copy(r[1]), m_count = (int)r[2], MaxPlayers = (byte)(int)r[3], IsOpen = (bool)r[4] }).ToArray();
                break;
            case "joined": // name, my id, max, open, visible, properties, [id, nick]..., master, created
                s_room = new Room { Name = (string)m[1], MaxPlayers = (byte)(int)m[3], IsOpen = (bool)m[4], IsVisible = (bool)m[5], CustomProperties = Copy(m[6]) };
                player.ID = (int)m[2];
                s_players.Clear();
                var ids = (object[])m[7];
                for (int i = 0; i < ids.Length; i += 2)
                    s_players.Add((int)ids[i] == player.ID ? player : new PhotonPlayer { ID = (int)ids[i], NickName = (string)ids[i + 1] });
                s_masterId = (int)m[8];
                s_inLobby = false;
                s_roomList = new RoomInfo[0];
                if ((bool)m[9]) Queue("OnCreatedRoom");
                Queue("OnJoinedRoom");
                SyncScene();
                break;
            case "createfail": Queue("OnPhotonCreateRoomFailed"); break;
            case "randomfail": Queue("OnPhotonRandomJoinFailed"); break;
            case "enter":
                var joiner = new PhotonPlayer { ID = (int)m[1], NickName = (string)m[2] };
                s_players.Add(joiner);
                Queue("OnPhotonPlayerConnected", joiner);
                break;
            case "leave": // id, master; the leaver's objects go
                var leaver = PhotonPlayer.Find((int)m[1]);
                s_players.Remove(leaver);
                foreach (var kv in s_spawned.Where(kv => kv.Value.owner == (int)m[1]).ToArray())
                {
                    s_spawned.Remove(kv.Key);
                    Object.Destroy(kv.Value.go);
                }
                Queue("OnPhotonPlayerDisconnected", leaver);
                if (s_masterId != (int)m[2]) goto case "master";
                break;
            case "master":
                s_masterId = (int)m[m.Length - 1];
                Queue("OnMasterClientSwitched", masterClient);
                break;
            case "props":
                Merge(s_room.CustomProperties, m[1]);
                Queue("OnPhotonCustomRoomPropertiesChanged", Copy(m[1]));
                SyncScene();
                break;
            case "rpc": // sender, view, method, args, time
                view = PhotonView.Find((int)m[2]);
                if (view == null) Debug.LogWarning("Received RPC \"" + m[3] + "\" for viewID " + m[2] + " but this PhotonView does not exist!");
                else Exec(view, (string)m[3], (object[])m[4] ?? new object[0], new PhotonMessageInfo(PhotonPlayer.Find((int)m[1]), (double)m[5], view));
                break;
            case "inst": // owner, view ids, prefab, position, rotation, data, time
                var prefab = Load((string)m[3]);
                if (prefab != null) Spawn(prefab, (int)m[1], (int[])m[2], (Vector3)m[4], (Quaternion)m[5], (object[])m[6]);
                break;
            case "destroy":
                (GameObject go, int owner) spawned;
                if (s_spawned.Remove((int)m[1], out spawned)) Object.Destroy(spawned.go);
                break;
            case "ser": // sender, view, values, time
                view = PhotonView.Find((int)m[2]);
                if (view != null) Serialize(view, new PhotonStream(false, (object[])m[3]), new PhotonMessageInfo(PhotonPlayer.Find((int)m[1]), (double)m[4], view));
                break;
            case "lost":
                bool wasConnected = s_connected;
                s_conn.Close();
                s_conn = null;
                Clear();
                Queue(wasConnected ? "OnConnectionFail" : "OnFailedToConnectToPhoton", wasConnected ? DisconnectCause.DisconnectByServer : DisconnectCause.ExceptionOnConnect);
                Queue("OnDisconnectedFromPhoton");
                break;
        }
    }

    // automaticallySyncScene: the master's scene is a room property; the others load it when it differs.
    static void SyncScene()
    {
        var scene = s_room.CustomProperties[SceneKey] as string;
        if (!automaticallySyncScene || isMasterClient || scene == null || scene == SceneManager.GetActiveScene().name) return;
        isMessageQueueRunning = false; // until the scene has loaded, so what arrives meanwhile lands in it
        SceneManager.LoadScene(scene);
    }

    internal static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        isMessageQueueRunning = true;
        if (automaticallySyncScene && s_room != null && isMasterClient && (s_room.CustomProperties[SceneKey] as string) != scene.name)
            SetRoomProperties(new Hashtable { { SceneKey, scene.name } });
    }
}
