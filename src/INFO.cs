/*
 * Reports whether the game counts as mobile: true on a real mobile device or when
 * DEBUG.SimulateMobilePlatform is set, which needs DEBUG.instance to exist.
 */
using UnityEngine;

public class INFO : MonoBehaviour {
    public static INFO instance;

	void Start () {
        instance = this;
	}

    void Update() {

    }

    public static bool isMobilePlatform() {
        return ( Application.isMobilePlatform || DEBUG.instance.SimulateMobilePlatform );
    }
}
