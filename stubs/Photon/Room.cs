// Stand-in for PUN (Photon Unity Networking, classic): rooms, room options and players.
using System;
using System.Linq;
using ExitGames.Client.Photon;

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true, IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();
    /// <summary>
    /// IsOpen and IsVisible start false here, while PUN's RoomInfo starts a room as open and
    /// visible.
    /// </summary>
    public bool IsOpen { get; internal set; }
    public bool IsVisible { get; internal set; }
    internal int m_count;
    public virtual int PlayerCount => m_count;
}

public class Room : RoomInfo
{
    public override int PlayerCount => PhotonNetwork.playerList.Length;

    /// <summary>
    /// Only the new properties are taken here, while PUN's version also accepts expected values
    /// that make the change conditional.
    /// </summary>
    public void SetCustomProperties(Hashtable props)
    {
        PhotonNetwork.SetRoomProperties(props);
    }
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName = "";
    public bool IsLocal { get; internal set; }
    public bool IsMasterClient => PhotonNetwork.masterClient == this;

    public PhotonPlayer GetNext()
    {
        var all = PhotonNetwork.playerList;
        return all.FirstOrDefault(p => p.ID > ID) ?? all.FirstOrDefault();
    }

    public static PhotonPlayer Find(int id) => Array.Find(PhotonNetwork.playerList, p => p.ID == id);

    public override string ToString() => string.Format("#{0:00} '{1}'", ID, NickName);
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double time, PhotonView view)
    {
        sender = player; timestamp = time; photonView = view;
    }
}
