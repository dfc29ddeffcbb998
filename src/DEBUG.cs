/*
 * Holds debug switches read by other scripts (simulate mobile, freeze bots) and a helper that
 * keeps a line drawn for a given number of seconds.
 */
using UnityEngine;
using System.Collections;

public class DEBUG : MonoBehaviour {
    public static DEBUG instance;

    public bool SimulateMobilePlatform = false;
    public bool FreezeBots = false;

	void Start () {
        instance = this;
        
        if (!Application.isMobilePlatform && SimulateMobilePlatform) {
            Debug.LogWarning("DEBUG.SimulateMobilePlatform = TRUE: Simulating mobile useage on a non-mobile plaform - ignore if desired");
        }
	}

    public void DrawLine( Vector3 vec1, Vector3 vec2, float lifetime, Color color ) {
        StartCoroutine( DrawLineRoutine( vec1, vec2, lifetime, color ) );
    }

    /// <summary>
    /// Redraws the line every frame with the remaining time as its duration, counting down by
    /// deltaTime until the time runs out.
    /// </summary>
    IEnumerator DrawLineRoutine( Vector3 vec1, Vector3 vec2, float lifetime, Color color ) {
        while ( lifetime > 0 ) {
            Debug.DrawLine( vec1, vec2, color, lifetime );
            lifetime -= Time.deltaTime;
            yield return null;
        }
    }
}
