/*
 * Cycles through mItems while enabled, activating one every mSpeed seconds and deactivating the
 * one shown before, wrapping back to the first item after the last.
 */
using UnityEngine;

public class UiSequentialToggle : MonoBehaviour
{
    public GameObject[] mItems;
    public float mSpeed = 1f;

    private int m_currentIndex = 0;
    /// <summary>
    /// Starts at 0, so the first Run deactivates item 0 and then activates it again.
    /// </summary>
    private int m_lastIndex;

    void OnEnable()
    {
        InvokeRepeating("Run", 0.0f, mSpeed);
    }

    void OnDisable()
    {
        CancelInvoke("Run");
    }

    void Run()
    {
        if (m_currentIndex >= mItems.Length)
        {
            m_currentIndex = 0;
        }

        mItems[m_lastIndex].SetActive(false);
        mItems[m_currentIndex].SetActive(true);

        m_lastIndex = m_currentIndex;
        m_currentIndex++;
    }
}
