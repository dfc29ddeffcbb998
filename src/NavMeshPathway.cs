/*
 * Destroys its object's Renderer on Start, so the mesh stays in the scene but is never drawn.
 */
using UnityEngine;

public class NavMeshPathway : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        //navmeshes use mesh ... look ugly
        Destroy(GetComponent<Renderer>());
    }

}
