/*
 * Removes the object's Renderer at Awake, so the object is not drawn while playing.
 */
using UnityEngine;

public class VisibleOnlyInEditor : MonoBehaviour 
{
	void Awake()
	{
		Renderer r = GetComponent<Renderer>();

		if (r)
		{
			Destroy(r);
		}
	}
}
