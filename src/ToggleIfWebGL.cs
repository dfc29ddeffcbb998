using UnityEngine;

public class ToggleIfWebGL : MonoBehaviour {

    public bool StateIfWebGL = true;

    void Start()
    {
        // StateIfWebGL on WebGL, the opposite anywhere else.
        gameObject.SetActive(Application.platform == RuntimePlatform.WebGLPlayer ? StateIfWebGL : !StateIfWebGL);
    }

}
