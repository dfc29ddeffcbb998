/*
 * Base scoreboard that creates one PlayerListEntry per map player slot at Start, adding each to
 * the serialized Entries list. PlayerListReal fills the entries and PlayerListClone mirrors them.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerList : MonoBehaviour
{
    public static PlayerList instance;

    public GameObject               EntryPrefab;
    public List<PlayerListEntry>    Entries;

    public void Awake()
    {
        
    }

    public void Start()
    {
        for(int i = 0; i < GAME.instance.CurrentMap.MaxPlayers; i++)
        {
            Entries.Add(Instantiate(EntryPrefab, transform).GetComponent<PlayerListEntry>());
        }
    }

    public void Update()
    {
        
    }
}
