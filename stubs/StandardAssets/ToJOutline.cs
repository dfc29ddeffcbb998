// Stand-in for ToJOutline, a third-party UI outline effect: a plain component.
using UnityEngine;

public class ToJOutline : MonoBehaviour { }
