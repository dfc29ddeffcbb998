/*
 * Play and RewindToBeginning only set the target. Update moves a 0 to 1 progress toward it at
 * 1/m_Time per second of customTime and slerps between the two rotations, so either call can
 * reverse a turn halfway.
 */
using UnityEngine;

// Turns from the local rotation it starts at to m_EndRotation (Euler angles) and back.
public class RotateTo : MonoBehaviour
{
    public Vector3 m_EndRotation;
    public float m_Time = 0.5f;

    private Quaternion m_startRotation;
    private float m_progress;
    private float m_target;

    void Awake()
    {
        m_startRotation = transform.localRotation;
    }

    void Update()
    {
        if (m_progress == m_target) return;
        m_progress = Mathf.MoveTowards(m_progress, m_target, customTime.deltaTime / m_Time);
        transform.localRotation = Quaternion.Slerp(m_startRotation, Quaternion.Euler(m_EndRotation), m_progress);
    }

    public void Play()
    {
        m_target = 1f;
    }

    public void RewindToBeginning()
    {
        m_target = 0f;
    }
}
