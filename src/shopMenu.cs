/*
 * Pressing Escape while the shop is enabled returns to the main menu.
 */
using UnityEngine;

public class shopMenu : MonoBehaviour
{

    void OnEnable()
    {

    }

	public void BuyCoins(string SKU)
	{

	}

	void Update()
    {

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			menuMain.instance.ShopToMain();
		}
    }
}
