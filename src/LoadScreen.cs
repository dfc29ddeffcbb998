using UnityEngine;

// Full-screen cover faded through a CanvasGroup; every scene holds one on a root object and it
// starts covering (alpha 1) until the scene hides it. Show keeps this object over the next load
// as GlobalVals.LoadScreenOBJ_active, which the next scene removes.
public class LoadScreen : MonoBehaviour
{
    public static LoadScreen instance;
    public CanvasGroup mCanvasGroup;
    public float mFadeTime = 0.5f;
    public bool transitioning;

    private float m_targetAlpha;

    void Awake()
    {
        instance = this;
        if (!mCanvasGroup) mCanvasGroup = GetComponent<CanvasGroup>();
        // While a cover carried over from the last scene is up, this one need not cover too.
        if (GlobalVals.LoadScreenOBJ_active && GlobalVals.LoadScreenOBJ_active != gameObject)
        {
            mCanvasGroup.alpha = 0f;
        }
        m_targetAlpha = mCanvasGroup.alpha;
    }

    public void Show()
    {
        m_targetAlpha = 1f;
        transitioning = true;
        GlobalVals.LoadScreenOBJ_active = gameObject;
        DontDestroyOnLoad(gameObject);
    }

    public void Hide()
    {
        m_targetAlpha = 0f;
        transitioning = true;
        // A cover carried over from the last scene is not needed once this scene's own one hides.
        if (GlobalVals.LoadScreenOBJ_active && GlobalVals.LoadScreenOBJ_active != gameObject)
        {
            Destroy(GlobalVals.LoadScreenOBJ_active);
        }
    }

    void Update()
    {
        // customTime keeps the fade running while the game is paused.
        mCanvasGroup.alpha = Mathf.MoveTowards(mCanvasGroup.alpha, m_targetAlpha, customTime.deltaTime / mFadeTime);
        transitioning = mCanvasGroup.alpha != m_targetAlpha;
    }
}
