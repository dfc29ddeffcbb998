using UnityEngine;

// "Searching" wait screen shown on the menu.
public class screenWait : MonoBehaviour
{
}
