using UnityEngine;

// Base of the menu widgets; UI sounds go through AUDIO's general source.
public class UiBase : MonoBehaviour
{
    public void PlayAudio(AudioClip clip)
    {
        if (clip) AUDIO.instance.playUiAudio(clip);
    }
}
