/*
 * Holds the GameType that MenuChooseMode.ChooseMode reads when this button is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTypeButton : MonoBehaviour
{
    public GameType Type;
}
