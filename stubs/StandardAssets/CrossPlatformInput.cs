// Stand-in for Unity's standard input assets (UnityStandardAssets.CrossPlatformInput): the touch pad and tilt input as plain components.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class TouchPad : MonoBehaviour { }
    public class TiltInput : MonoBehaviour { }
}
