using UnityEngine;

public class ToggleIfWebGL : MonoBehaviour {

    public bool StateIfWebGL = true;

    void Start()
    {
        // Always hides the object at start, whatever the platform.
        gameObject.SetActive(false);
    }

}
