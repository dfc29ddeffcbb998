/*
 * Turns local key and scroll-wheel input into weapon changes on the owning Character, stepping the
 * weapon index by one and wrapping around both ends of its weapon list. On copies not owned by
 * this client the component removes itself in Start.
 */
using UnityEngine;
using System.Linq;

public class CycleWeaponsOnInput : Photon.MonoBehaviour
{
    Character m_character;

    void Start()
    {
        if (!photonView.isMine)
        {
            Destroy(this);
        }
        m_character = GetComponent<Character>();
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            do_WeaponSwap(1);
        }

        var scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll > 0)
        {
            do_WeaponSwap(1);
        }
        else if (scroll < 0)
        {
            do_WeaponSwap(-1);
        }
    }

    public void do_WeaponSwap(int val)
    {
        if (!GAME.instance.AllowInput)
            return;

        // Wrap example: with 3 weapons at index 2, a step of +1 gives 3 and resets to 0; at index
        // 0, a step of -1 gives -1 and becomes 2.
        int currentIndex = m_character.CurrentWeaponIndex;
        currentIndex += val;
        if (currentIndex >= m_character.MyWeapons.Count)
        {
            currentIndex = 0;
        }
        if (currentIndex < 0)
        {
            currentIndex = m_character.MyWeapons.Count - 1;
        }

        m_character.SetCurrentWeapon(currentIndex);
    }

}
