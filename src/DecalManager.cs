using UnityEngine;
using System.Collections.Generic;

// Places decals at hits; past MaxDecals the oldest is removed.
public class DecalManager : MonoBehaviour
{
    public static DecalManager I;
    public int MaxDecals = 50;

    private Queue<GameObject> m_decals = new Queue<GameObject>();

    void Awake()
    {
        I = this;
    }

    public void placeDecal(RaycastHit hit, DecalInfo info)
    {
        // A weapon or effect with no decal type set places nothing.
        if (!info) return;

        // Faces into the surface, lifted off it a little.
        GameObject decal = Instantiate(info.gameObject, hit.point + hit.normal * info.Offset, Quaternion.LookRotation(-hit.normal));
        decal.transform.localScale = Vector3.one * info.Size;
        if (info.Lifetime > 0f) Destroy(decal, info.Lifetime);

        m_decals.Enqueue(decal);
        if (m_decals.Count > MaxDecals) Destroy(m_decals.Dequeue());
    }
}
