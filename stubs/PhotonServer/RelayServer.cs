// Stand-in for the Photon game server: a plain relay on loopback (rooms, lobby list, matchmaking, forwarding).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PhotonServer
{
    public static class RelayServer
    {
        class Peer { public TcpClient Tcp; public Stream S; public int Id; public string Nick = ""; public Room Room; }

        class Room
        {
            public string Name; public int Max, Master, NextId = 1; public bool Open, Visible;
            public IDictionary<object, object> Props; public object[] LobbyKeys;
            public List<Peer> Peers = new List<Peer>();
            // Instantiations and buffered RPCs replayed to late joiners: (owner actor or 0, view id, message).
            public List<(int owner, int view, object[] msg)> Cache = new List<(int, int, object[])>();
        }

        static readonly object s_lock = new object();
        static readonly List<Peer> s_peers = new List<Peer>();
        static readonly Dictionary<string, Room> s_rooms = new Dictionary<string, Room>();
        static TcpListener s_listener;
        static int s_roomSeq;

        static double Time => Environment.TickCount64 / 1000.0;

        public static bool Answers(string host, int port)
        {
            try { using (var c = new TcpClient()) return c.ConnectAsync(host, port).Wait(500) && c.Connected; }
            catch (Exception) { return false; }
        }

        public static void Start(string host, int port)
        {
            IPAddress a;
            if (!IPAddress.TryParse(host, out a) || !IPAddress.IsLoopback(a)) a = IPAddress.Loopback;
            var l = s_listener = new TcpListener(a, port);
            l.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var p = new Peer { Tcp = l.AcceptTcpClient() };
                        p.Tcp.NoDelay = true;
                        p.S = p.Tcp.GetStream();
                        lock (s_lock) s_peers.Add(p);
                        new Thread(() => Serve(p)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { } // stopped
            }) { IsBackground = true }.Start();
        }

        public static void Stop()
        {
            lock (s_lock)
            {
                s_listener?.Stop();
                s_listener = null;
                foreach (var p in s_peers) p.Tcp.Close();
                s_peers.Clear();
                s_rooms.Clear();
            }
        }

        static void Serve(Peer p)
        {
            try
            {
                object[] m;
                while ((m = Wire.Receive(p.S)) != null)
                    lock (s_lock) Handle(p, m);
            }
            catch (Exception) { }
            lock (s_lock)
            {
                s_peers.Remove(p);
                Leave(p);
            }
            p.Tcp.Close();
        }

        static void Send(Peer p, params object[] m)
        {
            try { Wire.Send(p.S, m); } catch (Exception) { }
        }

        static void ToOthers(Peer p, object[] m)
        {
            foreach (var o in p.Room.Peers) if (o != p) Send(o, m);
        }

        static void Handle(Peer p, object[] m)
        {
            Room r = p.Room;
            // Only creating a room and joining a random one exist here; the Photon server also
            // lets a client join a room by its name.
            switch ((string)m[0])
            {
                case "hello": // nickname
                    p.Nick = (string)m[1];
                    Send(p, "welcome", Time);
                    Send(p, RoomList());
                    break;
                case "create": // name or null, max players, visible, open, properties, lobby keys, nickname
                    // A null name gets a short generated name here, where the Photon server
                    // assigns a GUID string.
                    string name = (string)m[1] ?? "room" + (++s_roomSeq) + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);
                    if (s_rooms.ContainsKey(name)) { Send(p, "createfail"); break; }
                    s_rooms[name] = r = new Room { Name = name, Max = (int)m[2], Visible = (bool)m[3], Open = (bool)m[4],
                        Props = (IDictionary<object, object>)m[5] ?? Wire.NewTable(), LobbyKeys = (object[])m[6] ?? new object[0] };
                    Join(p, r, (string)m[7], true);
                    break;
                case "random": // expected properties, max players (0: any), nickname
                    var expect = (IDictionary<object, object>)m[1];
                    int max = (int)m[2];
                    r = s_rooms.Values.FirstOrDefault(x => x.Open && x.Visible && (x.Max == 0 || x.Peers.Count < x.Max) && (max == 0 || x.Max == max)
                        && (expect == null || expect.All(kv => x.Props.TryGetValue(kv.Key, out object v) && Equals(v, kv.Value))));
                    if (r == null) Send(p, "randomfail"); else Join(p, r, (string)m[3], false);
                    break;
                case "props":
                    foreach (var kv in (IDictionary<object, object>)m[1])
                        if (kv.Value == null) r.Props.Remove(kv.Key); else r.Props[kv.Key] = kv.Value;
                    ToOthers(p, m);
                    Lobby();
                    break;
                case "master": // actor id
                    if ((int)m[1] == r.Master || !r.Peers.Any(x => x.Id == (int)m[1])) break;
                    r.Master = (int)m[1];
                    foreach (var o in r.Peers) Send(o, m);
                    break;
                case "rpc": // target (0 others, -1 everyone, n one actor), view, method, args, buffered
                    var rpc = new object[] { "rpc", p.Id, m[2], m[3], m[4], Time };
                    int t = (int)m[1];
                    foreach (var o in r.Peers) if (t == -1 || (t == 0 && o != p) || o.Id == t) Send(o, rpc);
                    if ((bool)m[5]) r.Cache.Add((p.Id, (int)m[2], rpc));
                    break;
                case "inst": // view ids, prefab, position, rotation, data, scene object (kept when its creator leaves)
                    int owner = (bool)m[6] ? 0 : p.Id;
                    var inst = new object[] { "inst", owner, m[1], m[2], m[3], m[4], m[5], Time };
                    r.Cache.Add((owner, ((int[])m[1])[0], inst));
                    ToOthers(p, inst);
                    break;
                case "destroy": // view id
                    r.Cache.RemoveAll(c => c.view == (int)m[1]);
                    ToOthers(p, m);
                    break;
                case "ser": // view id, values
                    // Updates are relayed over TCP here, so none is lost or reordered, unlike
                    // Photon, which may send them unreliably.
                    ToOthers(p, new object[] { "ser", p.Id, m[1], m[2], Time });
                    break;
            }
        }

        static void Join(Peer p, Room r, string nick, bool created)
        {
            p.Nick = nick ?? p.Nick;
            p.Id = r.NextId++;
            p.Room = r;
            r.Peers.Add(p);
            if (r.Master == 0) r.Master = p.Id;
            var players = r.Peers.SelectMany(x => new object[] { x.Id, x.Nick }).ToArray();
            Send(p, "joined", r.Name, p.Id, r.Max, r.Open, r.Visible, r.Props, players, r.Master, created);
            ToOthers(p, new object[] { "enter", p.Id, p.Nick });
            foreach (var c in r.Cache) Send(p, c.msg);
            Lobby();
        }

        // The leaver's objects and buffered RPCs go; a leaving master is replaced by the lowest actor id.
        static void Leave(Peer p)
        {
            Room r = p.Room;
            if (r == null) return;
            p.Room = null;
            r.Peers.Remove(p);
            // The leaver's cached messages are always dropped here, as if Photon's
            // CleanupCacheOnLeave option were always on.
            r.Cache.RemoveAll(c => c.owner == p.Id);
            if (r.Peers.Count == 0) s_rooms.Remove(r.Name);
            else
            {
                if (r.Master == p.Id) r.Master = r.Peers.Min(x => x.Id);
                foreach (var o in r.Peers) Send(o, "leave", p.Id, r.Master);
            }
            Lobby();
        }

        // Visible rooms with only the properties listed for the lobby.
        static object[] RoomList()
        {
            return new object[] { "list", s_rooms.Values.Where(r => r.Visible).Select(r => (object)new object[]
                { r.Name, r.LobbyKeys.Where(r.Props.ContainsKey).ToDictionary(k => k, k => r.Props[k]), r.Peers.Count, r.Max, r.Open }).ToArray() };
        }

        static void Lobby()
        {
            var list = RoomList();
            foreach (var p in s_peers) if (p.Room == null) Send(p, list);
        }
    }
}
