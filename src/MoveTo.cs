using UnityEngine;
using System.Collections;

// Slides from the local position it starts at to m_EndPosition and back; customTime keeps it
// running while the game is paused.
public class MoveTo : MonoBehaviour
{
    public Vector3 m_EndPosition;
    public float m_Time = 0.5f;

    private Vector3 m_startPosition;
    private float m_progress;
    private float m_target;

    void Awake()
    {
        m_startPosition = transform.localPosition;
    }

    void Update()
    {
        if (m_progress == m_target) return;
        m_progress = Mathf.MoveTowards(m_progress, m_target, customTime.deltaTime / m_Time);
        transform.localPosition = m_startPosition + (m_EndPosition - m_startPosition) * m_progress;
    }

    // Started by name; it ends when the slide does, or when a rewind brings it back.
    public IEnumerator Move()
    {
        m_target = 1f;
        while (m_progress != m_target)
            yield return null;
    }

    public void RewindToBeginning()
    {
        m_target = 0f;
    }
}
