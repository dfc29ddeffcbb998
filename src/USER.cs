/*
 * Holds a static logged-in flag that OnLoggedIn sets to true; nothing here resets it.
 */
using UnityEngine;

public class USER : MonoBehaviour {
    public static USER instance;
    public static bool m_IsLoggedIn = false;

    void Awake() {
        instance = this;
    }

	void Update () {
	
	}

    void OnLoggedIn() {
        m_IsLoggedIn = true;
    }
}
