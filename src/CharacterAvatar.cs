using UnityEngine;

public class CharacterAvatar : MonoBehaviour
{
    public int SelectionIndex;
    public Transform TagPoint;
    public float TagVerticalOffset = 0.5f;

    // Without a TagPoint the tag follows the avatar itself.
    public Transform GetTagPoint()
    {
        return TagPoint ? TagPoint : transform;
    }
}
