/*
 * Holds the current GameMode in one static field that any code can read.
 */
using UnityEngine;

public class ModeManager : MonoBehaviour
{
    public static GameMode currentGameMode;
}
