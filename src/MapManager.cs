/*
 * Exposes AllMaps through a static instance set in Start, so code running in another object's
 * Awake sees no instance yet.
 */
using UnityEngine;

public class MapManager : MonoBehaviour
{
	public static MapManager instance;
	public Map[] AllMaps;
	// Use this for initialization
	void Start ()
	{
		instance=this;
	}
	// Update is called once per frame
	void Update ()
	{

	}
}
