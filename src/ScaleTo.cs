using UnityEngine;

// Scales from m_From to m_To each time it is enabled or played, then disables itself.
public class ScaleTo : MonoBehaviour
{
    public Vector3 m_From = new Vector3(1.2f, 1.2f, 1.2f);
    public Vector3 m_To = Vector3.one;
    public float m_Time = 0.25f;

    private float m_progress;

    void OnEnable()
    {
        m_progress = 0f;
    }

    public void Play()
    {
        m_progress = 0f;
        enabled = true;
    }

    void Update()
    {
        m_progress = Mathf.MoveTowards(m_progress, 1f, customTime.deltaTime / m_Time);
        transform.localScale = m_From + (m_To - m_From) * m_progress;
        if (m_progress == 1f) enabled = false;
    }
}
