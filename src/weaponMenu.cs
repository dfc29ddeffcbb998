/*
 * Pressing Escape while this component is enabled closes the weapons page through menuMain.
 */
using UnityEngine;
using UnityEngine.UI;

public class weaponMenu : MonoBehaviour
{
    public ShopItem[] AllItems;
    void Start()
    {

	}

	public void BuyWeapon(ShopItem Pressed)
    {

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            menuMain.instance.CloseWeapons();
        }
    }
}
