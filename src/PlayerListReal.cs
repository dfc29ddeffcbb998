/*
 * Live scoreboard that registers itself as the PlayerList singleton in Awake. While connected, it
 * binds each slot to the player at the same index of GameManager.AllPlayers and hides unused
 * slots. Every 0.1 seconds it re-sorts that list by kills, highest first.
 */
using UnityEngine;
using System.Linq;

public class PlayerListReal : PlayerList
{
    void Awake()
    {
        PlayerList.instance = this;
    }

    void Start()
    {
        base.Start();

        InvokeRepeating("UpdateScoreSorting", 0f, 0.1f);
    }

    void Update()
    {
        base.Update();

        if(!PhotonNetwork.connected)
        {
            return;
        }


        for (int i = 0; i < GAME.instance.CurrentMap.MaxPlayers; i++)
        {

            if (GameManager.instance.AllPlayers.Count <= i)
            {
                Entries[i].gameObject.SetActive(false);
                continue;
            }
            else
            {
                Entries[i].gameObject.SetActive(true);
            }

            Entries[i].mPlayer = GameManager.instance.AllPlayers[i];
        }
    }

    public void UpdateScoreSorting()
    {

        if (GameManager.instance == null || GameManager.instance.AllPlayers.Count == 0)
        {
            return;
        }
        
        // Replaces the shared list with a newly sorted one, so slot order follows kills on the
        // next Update.
        GameManager.instance.AllPlayers = GameManager.instance.AllPlayers.OrderByDescending((x) => x.mKills).ToList();
    }
}
