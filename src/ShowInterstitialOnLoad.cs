/*
 * A component class that declares no members of its own.
 */
using UnityEngine;

public class ShowInterstitialOnLoad : MonoBehaviour {

}
