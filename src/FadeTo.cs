using UnityEngine;
using UnityEngine.UI;

// Fades the Image's alpha from m_From to m_To each time it is enabled or played, then disables
// itself.
public class FadeTo : MonoBehaviour
{
    public float m_From = 1f;
    public float m_To = 0f;
    public float m_Time = 0.5f;

    private Image m_image;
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
        if (!m_image) m_image = GetComponent<Image>();
        m_progress = Mathf.MoveTowards(m_progress, 1f, customTime.deltaTime / m_Time);
        Color c = m_image.color;
        c.a = m_From + (m_To - m_From) * m_progress;
        m_image.color = c;
        if (m_progress == 1f) enabled = false;
    }
}
