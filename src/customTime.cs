/*
 * Gives a per-frame delta in unscaled seconds that keeps working while time is paused, using
 * realtime samples taken in each Update.
 */
using UnityEngine;

public class customTime : MonoBehaviour {

	private static float prevRealTime;
	private static float thisRealTime;

	// Update is called once per frame
	void Update () {
		prevRealTime = thisRealTime;
		thisRealTime = Time.realtimeSinceStartup;
	}

	public static float deltaTime
	{
		get{
			// At a timeScale of 0 Time.deltaTime is 0, so the real time since prevRealTime is used
			// instead; otherwise a delta of 0.01 at timeScale 0.5 is unscaled to 0.02.
			if(Time.timeScale==0)
			{
				return Time.realtimeSinceStartup-prevRealTime;
			}
			else return Time.deltaTime/Time.timeScale;
		}
	}

}
