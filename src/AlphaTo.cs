using UnityEngine;

// Fades the CanvasGroup in from m_From to m_To whenever the object is enabled; a rewind fades it
// back, and playing stays true until the fade has arrived.
public class AlphaTo : MonoBehaviour
{
    public float m_From = 0f;
    public float m_To = 1f;
    public float m_Time = 0.5f;

    private CanvasGroup m_group;
    private float m_progress;
    private float m_target;

    public bool playing
    {
        get { return m_progress != m_target; }
    }

    void OnEnable()
    {
        if (!m_group) m_group = GetComponent<CanvasGroup>();
        m_progress = 0f;
        m_target = 1f;
        m_group.alpha = m_From;
    }

    void Update()
    {
        m_progress = Mathf.MoveTowards(m_progress, m_target, customTime.deltaTime / m_Time);
        m_group.alpha = m_From + (m_To - m_From) * m_progress;
    }

    public void RewindToBeginning()
    {
        m_target = 0f;
    }
}
