/*
 * The mouse wheel picks one child weapon. The UI texts show its name and description, and only
 * that weapon's object stays active.
 */
using UnityEngine;
using UnityEngine.UI;
public class psk_demo_weaponManager : MonoBehaviour {

	public Text WeaponName;
	public Text Description;
	private int CurrentWeapon;
	psk_demo_simpleWeapon[] allWeapons;
	// Use this for initialization
	void Start () {
		// Includes inactive children, since all weapons but one are kept deactivated; at least one
		// weapon child is needed.
		allWeapons = GetComponentsInChildren<psk_demo_simpleWeapon>(true);
	}

	void Update()
	{
		// Written before the wheel is read, so the texts show the previous frame's choice.
		WeaponName.text = allWeapons[CurrentWeapon].projectileName;
		Description.text = allWeapons[CurrentWeapon].projectileDescription;

		// The wheel value is scaled by 10 and truncated, so a 0.1 notch moves the index by one,
		// and scrolling up lowers it.
		CurrentWeapon -= (int)(Input.GetAxis("Mouse ScrollWheel") * 10);
		CurrentWeapon = Mathf.Clamp(CurrentWeapon , 0, allWeapons.Length-1);
		for(int i =0; i < allWeapons.Length; ++i)
		{
			if(CurrentWeapon == i)
			{
				allWeapons[i].gameObject.SetActive(true);
			}
			else
			{
				allWeapons[i].gameObject.SetActive(false);
			}
		}
	}
}
