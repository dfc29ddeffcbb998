using UnityEngine;

// Sits on a decal prefab: how large it is placed, how far off the surface and for how long
// (0 keeps it until DecalManager's cap removes it).
public class DecalInfo : MonoBehaviour
{
    public float Size = 0.2f;
    public float Offset = 0.01f;
    public float Lifetime = 10f;
}
