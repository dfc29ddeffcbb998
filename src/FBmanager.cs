/*
 * Registers itself as the static instance in Start and only logs the values passed to its
 * init-complete and hide callbacks.
 */
using UnityEngine;

public class FBmanager : MonoBehaviour
{
	public static FBmanager instance;
    // Use this for initialization
    void Start ()
	{
		instance=this;
	}

	void OnInitComplete()
	{
		Debug.Log("OnInitComplete Called");
	}	
	
	void OnHideUnity(bool isGameShown)
	{
		Debug.Log("Is game shown: " + isGameShown);
	}

	public void ShareGame()
	{
	}

    // Update is called once per frame
    void Update () {
	
	}
}
