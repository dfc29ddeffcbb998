/*
 * Passes a message to Unity's console through Debug.Log.
 */
using UnityEngine;

public class customDebugger : MonoBehaviour
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
