/*
 * Pairs a transform with a time stamp; GlobalVals keeps a list of these.
 */
using UnityEngine;

public class aimAssist_target
{
    public Transform trans;
    public float timeStamp;

    public aimAssist_target(Transform t, float stamp)
    {
        trans = t;
        timeStamp = stamp;
    }
}
