// Stand-in for PUN (Photon Unity Networking, classic): enums and attributes.
using System;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServer }
public enum ConnectionState { Disconnected, Connecting, Connected }
public enum ClientState { Connecting, ConnectedToMaster, JoinedLobby, Joined, Disconnected }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class ServerSettings
{
    public string ServerAddress = "127.0.0.1";
    public int ServerPort = 5055;
}

/// <summary>
/// Carries no lobby name or type here, unlike PUN's TypedLobby.
/// </summary>
public class TypedLobby { }
