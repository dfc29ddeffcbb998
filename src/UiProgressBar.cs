/*
 * Bar that shows Value / MaxValue as a fill and a rounded number, with an optional difference bar
 * that lags behind the main fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiProgressBar : MonoBehaviour
{
    public float    Value;
    public float    MaxValue;
    public Image    mBar;
    public Image    mDifferenceBar;
    public Text     mText;
    public float    DifferenceBarUpdateDelay = 1f;

    private float   m_lastValue;
    private float   m_differenceUpdateTime;

    void Awake()
    {
        
    }

    void Start()
    {
        
    }

    void Update()
    {
        mBar.fillAmount = Value / MaxValue;
        
        if(mText)
        {
            mText.text = Value.ToString("N0");
        }

        if(mDifferenceBar)
        {
            // Each change of Value pushes the catch-up time DifferenceBarUpdateDelay seconds
            // ahead. After that, the difference bar moves toward the main fill by at most one full
            // bar per second, for example from 0.8 to 0.5 in 0.3 seconds.
            if(Time.time > m_differenceUpdateTime && mDifferenceBar.fillAmount != mBar.fillAmount)
            {
                mDifferenceBar.fillAmount = Mathf.MoveTowards(mDifferenceBar.fillAmount, mBar.fillAmount, Time.deltaTime);
            }

            if(m_lastValue != Value)
            {
                m_differenceUpdateTime = Time.time + DifferenceBarUpdateDelay;
                m_lastValue = Value;
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
