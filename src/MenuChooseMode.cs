/*
 * Mode menu in which choosing a button sets its GameType as the game mode. Cancel shows a
 * disconnecting screen until Photon reports the disconnect, and that callback hides the screen and
 * destroys this menu.
 */
using UnityEngine;
using UnityEngine.UI;
public class MenuChooseMode : UiBase {


	void Start ()
	{

	}

	void Update ()
	{

	}

    public void ChooseMode(GameTypeButton gtb)
    {
		
		GAME.instance.SetGameMode (gtb.Type);
    }

    public void Cancel()
    {
        ScreenIntermission.instance.Show("Disconnecting");
        PhotonNetwork.Disconnect();
    }

    void OnDisconnectedFromPhoton()
    {
        Debug.Log("Disconnect ()");
        ScreenIntermission.instance.Hide();
        Destroy(gameObject);
    }


}
