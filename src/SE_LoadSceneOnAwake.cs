using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// This behaviour will load a specified scene on start.
public class SE_LoadSceneOnAwake : MonoBehaviour {

    public string m_SceneName;
    public Image m_ProgressBar;
    public float m_Delay = 1f;

    AsyncOperation m_loadOperation;
    // Track if we are done loading the scene.
    bool m_doneLoading;

    void Start() 
    {
        StartCoroutine("LoadNextLevelAsync");
    }

    void Update() {
        // m_loadOperation stays null until the coroutine has started. m_doneLoading stops writes
        // to the bar once loading is done.
        if (m_loadOperation != null && !m_doneLoading) {

            // Update the progress bar value based on the process of the async operation.
            m_ProgressBar.fillAmount = m_loadOperation.progress;

            // Check if the async operation is complete.
            if (m_loadOperation.isDone) {
                // isDone can be reached before progress reads exactly 1, so the bar is filled
                // explicitly.
                m_ProgressBar.fillAmount = 1f;
                m_doneLoading = true;
            }
        }
    }

    // The coroutine runs on its own at the same time as Update() and loads the scene named in m_SceneName.
    IEnumerator LoadNextLevelAsync() {
        // Single mode unloads the current scene, and this object with it, when the new scene
        // activates.
        m_loadOperation = SceneManager.LoadSceneAsync(m_SceneName, LoadSceneMode.Single);
        // Wait until the asynchronous scene fully loads
        yield return m_loadOperation;
    }
}
