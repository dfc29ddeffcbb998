// Stand-in for PUN (Photon Unity Networking, classic): PhotonView.
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    // Public fields so that Instantiate copies them into the new object before its Awake.
    public int viewID;
    public int ownerId;
    public List<Component> ObservedComponents = new List<Component>();
    object[] m_data;

    public object[] instantiationData
    {
        get { object[] d; return m_data ?? (PhotonNetwork.s_data.TryGetValue(viewID, out d) ? d : null); }
        set { m_data = value; }
    }

    public PhotonPlayer owner => PhotonPlayer.Find(ownerId);
    public bool isMine => ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient);

    void Awake()
    {
        if (viewID == 0) viewID = PhotonNetwork.SceneViewID(transform);
        if (viewID != 0) PhotonNetwork.s_views[viewID] = this;
    }

    void OnDestroy()
    {
        PhotonView v;
        if (PhotonNetwork.s_views.TryGetValue(viewID, out v) && ReferenceEquals(v, this)) PhotonNetwork.s_views.Remove(viewID);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, null, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, PhotonTargets.MasterClient, targetPlayer, parameters);
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView v;
        return PhotonNetwork.s_views.TryGetValue(viewID, out v) && v != null ? v : null;
    }
}
