using UnityEngine;

// Ad state of the menu; RewardedVideo tells menuMain that the last ad watched was a rewarded video.
public class UnityAdsOnLoad : MonoBehaviour
{
    public static UnityAdsOnLoad instance;
    public bool RewardedVideo;

    void Awake()
    {
        instance = this;
    }
}
