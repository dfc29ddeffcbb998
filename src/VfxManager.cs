/*
 * createGlobalEffect sends an RPC so that every client, the caller included, runs
 * createLocalEffect. That method takes the named effect from PoolManager and starts its
 * vfx_Particle at the given position, using the Euler angles as rotation.
 */
using UnityEngine;

public class VfxManager : Photon.MonoBehaviour 
{
	public static VfxManager instance;

	// Use this for initialization
	void Start () 
	{
		instance = this;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void createGlobalEffect(string fx , Vector3 pos, Vector3 rot)
	{
		photonView.RPC("createLocalEffect", PhotonTargets.All, fx, pos, rot);
	}

	[PunRPC]
	public void createLocalEffect(string fx , Vector3 pos, Vector3 rot)
	{
		GameObject vfxObj = PoolManager.Spawn(fx);
		
		vfxObj.GetComponent<vfx_Particle>().init(pos, Quaternion.Euler(rot));

	}
}
