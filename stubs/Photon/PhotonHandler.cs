// Stand-in for PUN (Photon Unity Networking, classic): the hidden object that runs the network each frame.
using UnityEngine;
using UnityEngine.SceneManagement;

class PhotonHandler : MonoBehaviour
{
    void Awake() { SceneManager.sceneLoaded += PhotonNetwork.OnSceneLoaded; }
    void Update() { PhotonNetwork.Tick(); }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= PhotonNetwork.OnSceneLoaded;
        PhotonNetwork.Dropped();
    }
}
