/*
 * Stores master volume and look sensitivity in PlayerPrefs. Both are reapplied on start and after
 * every scene load, so the global AudioListener.volume and the LookSensitity field follow the
 * saved values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SETTINGS : MonoBehaviour {
    public static SETTINGS instance;
    public float LookSensitity = 1f; // values from slider 0 < 1
    public bool m_AllowAutoAim = true;

    void Start() {
        if ( instance == null ) {
            instance = this;
        } else {
            // A second instance returns without subscribing, so the first one remains the only
            // listener.
            return;
        }

        instance = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
        UpdateAll();
    }

    void OnDestroy() {
        // Removing a handler that was never added does nothing, so extra instances cause no harm
        // here.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded( Scene scene, LoadSceneMode mode ) {
        UpdateAll();
    }

    public void SetMasterVolume( float v ) {
        PlayerPrefs.SetFloat("MasterVol", v);
        UpdateVolume();
    }

    public void SetLookSensitivity( float v ) {
        PlayerPrefs.SetFloat( "game_lookSensitivity", v );
        UpdateSensitivity();
    }

    public float GetMasterVolume() {
        // Defaults when no key is saved: 1 for volume and 0.5 for sensitivity.
        return PlayerPrefs.GetFloat("MasterVol", 1f);
    }

    public float GetLookSensitivity() {
        return PlayerPrefs.GetFloat( "game_lookSensitivity", .5f );
    }

    void UpdateAll() {
        UpdateVolume();
        UpdateSensitivity();
    }

    void UpdateVolume() {
        AudioListener.volume = GetMasterVolume();
    }

    void UpdateSensitivity() {
        LookSensitity = GetLookSensitivity();
    }
}
