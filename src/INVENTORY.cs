/*
 * Loads weapon and character prefabs from Resources in Awake, numbers the characters by load order
 * through their ShopItem IDs, and picks weapon indices at random, weighted by each weapon's
 * ShopItem priority.
 */
using UnityEngine;

public class INVENTORY : MonoBehaviour {
    public static INVENTORY instance;

    private GameObject[] m_loadedWeapons;
    private GameObject[] m_loadedCharacter;

    public GameObject[] Weapons {
        get {
            return m_loadedWeapons;
        }
        private set {
            m_loadedWeapons = value;
        }
    }

    public GameObject[] Characters {
        get {
            return m_loadedCharacter;
        }
        private set {
            m_loadedCharacter = value;
        }
    }

    void Awake() {
        instance = this;
        Weapons = Resources.LoadAll<GameObject>("Weapons");
        Characters = Resources.LoadAll<GameObject>("Characters");

        for ( int i = 0; i < Characters.Length; i++ ) {
            // IDs follow Resources load order and are written onto the prefab assets.
            Characters[ i ].GetComponent<ShopItem>().ID = i;
        }
    }

    void Update() {

    }

    public int GetWeaponBasedOnPriority () {
        float totalPriority = 0;
        for (int i = 0; i < instance.Weapons.Length; i++) {
            totalPriority += instance.Weapons[i].GetComponent<ShopItem>().Priority;
        }

        // Example with priorities 1 and 3: the total is 4. A draw of 2.5 is not below 1 but is
        // below 4, so index 1 is chosen, three times as often as index 0.
        float random = Random.Range(0f, totalPriority);
        float pv = 0;

        for (int i = 0; i < instance.Weapons.Length; i++) {
            pv += instance.Weapons[i].GetComponent<ShopItem>().Priority;
            if ( random < pv ) {
                return i;
            }
        }

        // Reached when no running sum exceeded the draw, for instance when every priority is zero;
        // each weapon is then equally likely.
        return Random.Range(0, instance.Weapons.Length);
    }
}
