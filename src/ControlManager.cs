/*
 * Holds one frame's input for gameplay: other input code writes the axis and button fields, and
 * gameplay reads them through the getters. Each getter returns zero or false unless GAME allows
 * input and is in the Playing state. The button flags are cleared in LateUpdate, after every
 * Update has run, so a press is seen only during the frame in which it was set.
 */
using UnityEngine;

public class ControlManager : MonoBehaviour
{
    public static ControlManager instance;

    public Vector2 mLookAxis;
    public Vector2 mMoveAxis;
    public bool mInputTrigger;
    public bool mInputJump;
    public bool mInputAim;
    public bool mInputReload;

    /// <summary>
    /// Scales only the axes returned by the getters, so 0.5 turns a move axis of (1, 0) into (0.5,
    /// 0); the mAllow flags gate only the buttons.
    /// </summary>
    public float mMoveMultiplier = 1.0f;
    public float mLookMultiplier = 1.0f;

    public bool mAllowTrigger = true;
    public bool mAllowJumping = true;
    public bool mAllowAiming = true;
    public bool mAllowReloading = true;

    void Awake()
    {
        instance = this;
    }
    void LateUpdate()
    {
        mInputTrigger = false;
        mInputJump = false;
        mInputAim = false;
        mInputReload = false;
    }
    private bool allowInput()
    {
        return GAME.instance.AllowInput && GAME.instance.CurrentState == GameState.Playing;
    }

    public Vector2 getLookAxis()
    {
        return allowInput() ? mLookAxis * mLookMultiplier : Vector2.zero;
    }

    public Vector2 getMoveAxis()
    {
        return allowInput() ? mMoveAxis * mMoveMultiplier : Vector2.zero;
    }

    public bool getInputTrigger()
    {
        return allowInput() && mAllowTrigger && mInputTrigger;
    }

    public bool getInputJump()
    {
        return allowInput() && mAllowJumping && mInputJump;
    }

    public bool getInputAim()
    {
        return allowInput() && mAllowAiming && mInputAim;
    }

    public bool getInputReload()
    {
        return allowInput() && mAllowReloading && mInputReload;
    }
}
