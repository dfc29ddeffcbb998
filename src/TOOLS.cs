/*
 * Static helpers: GameObject and Transform extensions for setting layers and finding children, a
 * scene-wide message broadcast, a random navmesh point for AI, and small vector and angle math.
 */
using UnityEngine;
using UnityEngine.AI;

public static class TOOLS {
	public static void SetLayer( this GameObject parent, int layer, bool includeChildren = true ) {
		parent.layer = layer;
        Debug.Log(includeChildren);
		if ( includeChildren ) {
			// GetComponentsInChildren includes the parent itself and, with true, inactive children
			// as well.
			foreach ( Transform trans in parent.transform.GetComponentsInChildren<Transform>(true) ) {
				trans.gameObject.layer = layer;
			}
		}
	}

	public static void CallMethodOnAll( string method ) {
		// FindObjectsOfType returns only active objects, so inactive ones miss the message; each
		// call also scans the whole scene.
		GameObject[] all = GameObject.FindObjectsOfType<GameObject>();

		for ( var i = 0; i < all.Length; i++ ) {
			// SendMessage calls the method on every component of the object that defines it.
			// DontRequireReceiver stops objects without such a method from logging errors.
			all[ i ].SendMessage( method, SendMessageOptions.DontRequireReceiver );
		}
	}

	public static void CallMethodOnAll( string method, int value ) {
		GameObject[] all = GameObject.FindObjectsOfType<GameObject>();

		for ( var i = 0; i < all.Length; i++ ) {
			all[ i ].SendMessage( method, value, SendMessageOptions.DontRequireReceiver );
		}
	}

	// Recursively find child
	public static Transform FindInChildren( this Transform aParent, string aName ) {
		// Transform.Find checks direct children (or a path) first; only after that does the search
		// recurse depth-first and return the first match.
		var result = aParent.Find( aName );
		if ( result != null )
			return result;
		foreach ( Transform child in aParent ) {
			result = child.FindInChildren( aName );
			if ( result != null )
				return result;
		}
		return null;
	}

    // ----------------------------
    // AI RELATED
    // ----------------------------
    public static Vector3 RandomNavSphere( Vector3 origin, float distance, int layermask ) {
		Vector3 randDirection = Random.insideUnitSphere * distance;

        // Zeroing y keeps the random offset horizontal before it is added to the origin.
        randDirection.y = 0f;
        randDirection += origin;

        NavMeshHit navHit;
        // SamplePosition snaps to the closest navmesh point within distance that passes the mask
        // argument.
        NavMesh.SamplePosition( randDirection, out navHit, distance, layermask );

        return navHit.position;
	}

    // ----------------------------
    // MATH RELATED
    // ----------------------------

    public static float Distance( Vector3 a, Vector3 b ) {
        Vector3 vector;
        vector.x = a.x - b.x;
        vector.y = a.y - b.y;
        vector.z = a.z - b.z;

        // Gives the same result as Vector3.Distance, written out per component.
        return Mathf.Sqrt( vector.x * vector.x + vector.y * vector.y + vector.z * vector.z );
    } 

    public static float AngleInRad ( Vector3 vec1, Vector3 vec2 ) {
         // Uses only x and y, and the result lies in -π..π. Example: from (0,0) to (1,1) gives
         // π/4, which AngleInDeg turns into 45.
         return Mathf.Atan2(vec2.y - vec1.y, vec2.x - vec1.x);
     }

    public static float AngleInDeg ( Vector3 vec1, Vector3 vec2 )
     {
         return AngleInRad(vec1, vec2) * 180 / Mathf.PI;
     }

    public static float ClampAngle ( float ang, float min, float max ) {
        // Values above 180 are moved into the -180..180 range so that a range crossing 0 clamps
        // correctly. Example: ang 350, min 330 and max 30 become -10, -30 and 30; -10 is inside,
        // and adding 360 gives 350 back. An ang of 300 becomes -60, clamps to -30 and returns 330.
        if(ang > 180f){
            ang -= 360f;
        }
        
        if(max > 180f){
            max -= 360f;
        }
        
        if(min > 180f){
            min -= 360f;
        }

        ang = Mathf.Clamp(ang, min, max);

        if(ang < 0f){
            ang += 360f;
        }
         
        return ang;
    }

    public static  bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint){

        float length;
        float dotDenominator;

        dotDenominator = Vector3.Dot(lineVec, planeNormal);

        // A zero dot product means the line runs parallel to the plane, so there is no single
        // crossing; intersection is set to zero and false is returned.
        if (dotDenominator != 0.0f){

            // Example: a line from (0,5,0) along (0,-1,0) and a plane through the origin with
            // normal (0,1,0) give -5 / -1 = 5, so the intersection is (0,0,0).
            length = Vector3.Dot(planePoint - linePoint, planeNormal) / dotDenominator;

            // The length is in units of lineVec, as the dot product above measures it.
            intersection = linePoint + lineVec * length;

            return true;
        }else{
            intersection = Vector3.zero;
            return false;
        }

    }
}
