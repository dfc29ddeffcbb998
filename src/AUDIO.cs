/*
 * Plays background music and one-shot UI sounds through two AudioSources. On each scene load it
 * picks the track: the main-menu clip for "MainMenu", otherwise the current game mode's
 * soundtrack.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AUDIO : MonoBehaviour {
    public static AUDIO instance;
    public AudioSource mAudioSourceMusic;
    public AudioSource mAudioSourceGeneral;
    public AudioClip StMainMenu;



    void Start() {
        instance = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
        // sceneLoaded only fires for later loads, so the scene that is already open is handled by
        // hand here. Outside "MainMenu" this needs GAME.instance.CurrentMode to be set.
        OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
    }



    // Update is called once per frame
    void Update() {

    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        if (scene.name != "MainMenu") {
            playMusic(GAME.instance.CurrentMode.SoundTrack);
        } else {
            playMusic(StMainMenu);
        }
    }


    public void playMusic(AudioClip clip) {
        // Stopping before swapping the clip makes the track restart from its beginning, even when
        // the same clip is passed again.
        mAudioSourceMusic.Stop();
        mAudioSourceMusic.clip = clip;
        mAudioSourceMusic.Play();
    }

    public void playUiAudio(AudioClip clip) {
        // Moving the general source to the main camera plays UI sounds at the camera position.
        mAudioSourceGeneral.transform.position = Camera.main.transform.position;
        mAudioSourceGeneral.PlayOneShot(clip);
    }

    public void stopMusic() {
        mAudioSourceMusic.Stop();
    }

    private void OnMatchEnd() {
        stopMusic();
    }
}
