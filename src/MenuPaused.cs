using UnityEngine;

// Pause menu that GAME creates on pause and destroys on unpause.
public class MenuPaused : MonoBehaviour
{
    public static MenuPaused instance;

    void Awake()
    {
        instance = this;
    }

    public void Resume()
    {
        GAME.instance.UnpauseGame();
    }

    public void Quit()
    {
        // Unpausing first restores the time scale before the menu scene loads.
        GAME.instance.UnpauseGame();
        GAME.instance.QuitGame();
    }
}
