using UnityEngine;
using UnityEngine.UI;

// Main menu scene hub: the online state label NETWORK writes and the mode picker it opens.
public class MenuManager : MonoBehaviour
{
    public static MenuManager instance;
    public Text uiOnlineState;
    public GameObject prefModeSelection;

    private GameObject m_modeSelection;

    void Awake()
    {
        instance = this;
    }

    public void ShowModeSelection()
    {
        // PUN rejoins the lobby after each room, so an open picker is kept rather than stacked.
        if (m_modeSelection) return;
        m_modeSelection = Instantiate(prefModeSelection);
    }
}
