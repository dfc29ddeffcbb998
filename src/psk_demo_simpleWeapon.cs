/*
 * While the left mouse button is held, spawns Count prefabs at this transform once every
 * TimeBetweenShots seconds.
 */
using UnityEngine;

public class psk_demo_simpleWeapon : MonoBehaviour {

	public string projectileName;
	public string projectileDescription;
	public float TimeBetweenShots;
	public int Count = 1;
	/// <summary>
	/// The earliest Time.time at which the next shot may fire.
	/// </summary>
	private float t;

	public GameObject PSKProjectilePrefab;

	void Start()
	{
		if(!PSKProjectilePrefab)
		{
			enabled = false;
		}
	}
	void Update () {
		if(Input.GetMouseButton(0) && PSKProjectilePrefab && Time.time > t)
		{
			for(int i=0; i < Count; ++i)
			{
				Instantiate(PSKProjectilePrefab , transform.position , transform.rotation);
			}

			t = Time.time + TimeBetweenShots;
		}
	}
}
