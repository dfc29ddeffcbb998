/*
 * Spawns Prefab at this transform as soon as the object starts, then again every spawnDelay
 * seconds, with no end.
 */
using UnityEngine;
using System.Collections;

public class psk_demo_repeatSpawner : MonoBehaviour {

	public GameObject Prefab;
	public float spawnDelay = 1;
	// Use this for initialization
	IEnumerator Start () {
		while(true)
		{
			Instantiate(Prefab , transform.position , transform.rotation);
			yield return new WaitForSeconds(spawnDelay);
		}
	}
}
