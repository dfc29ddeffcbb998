using UnityEngine;

// On-screen touch buttons of the match HUD.
public class touchButtons : MonoBehaviour
{
}
