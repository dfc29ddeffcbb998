/*
 * Helper components: one destroys its object when disabled, one does nothing, and one sets a
 * per-layer cull distance on its camera.
 */
using UnityEngine;

public class DestroyOnDisable : MonoBehaviour
{
    void OnDisable()
    {
        Destroy(gameObject);
    }
}

public class multiplat_mobileOnly : MonoBehaviour
{
    void Start()
    {

    }
}

public class optimization_Culling : MonoBehaviour
{
    void Start()
    {
        // Zero entries keep the far clip plane, so only layer 8 is culled, at 30 units.
        float[] distance = new float[32];
        distance[8] = 30;
        gameObject.GetComponent<Camera>().layerCullDistances = distance;
    }
}
