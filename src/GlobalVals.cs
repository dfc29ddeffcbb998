/*
 * Static fields shared by all scenes: the camera transform, the player layer mask, the active load
 * screen and the aim-assist candidates, along with settings for look sensitivity, music volume,
 * control mode and graphics mode.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GlobalVals
{
    public static Transform CamTrans;
    public static LayerMask MaskPlayers;
    public static GameObject LoadScreenOBJ_active;
    public static List<aimAssist_target> aimAssist_potentialTargets = new List<aimAssist_target>();

    public static float game_lookSensitivity = 0.5f;
    public static float game_musicVolume = 0.5f;
    public static ControlMode game_controlMode;
    public static GraphicsMode game_graphicMode;

    public static bool DEBUG_CONTROLS;
    public static bool GotoRoster;
    public static bool IAPInitialized;
    public static int Stat_TotalMPKills;
}
