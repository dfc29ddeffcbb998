using UnityEngine;
using UnityEngine.UI;

// Reward window; menuMain writes the amount and closes it.
public class popup_reward : MonoBehaviour
{
    public Text _strAmount;
}
