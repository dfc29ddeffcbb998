/*
 * Relays kill-log text. UpdateRemoteLog sends an RPC that adds the message to RemoteKillLog on
 * every client, the sender included, while UpdateLocalLog writes only to this client's
 * LocalKillLog.
 */
using UnityEngine;

public class MessagesManager 
	: Photon.MonoBehaviour 
{
	public static MessagesManager instance;

	// Use this for initialization
	void Start () 
	{
		instance = this;
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	public void UpdateRemoteLog(string msg)
	{
		photonView.RPC("rpc_AddToRemoteLog", PhotonTargets.All, msg);
	}

	public void UpdateLocalLog(string str, int score)
	{
		LocalKillLog.instance.AddLog(str, score);
	}

	[PunRPC]
	void rpc_AddToRemoteLog(string msg)
	{
		RemoteKillLog.instance.AddLog(msg);
	}
}
