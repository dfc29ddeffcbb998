/*
 * Scoreboard copy that, every frame, copies each entry of the PlayerList singleton into its own
 * entry at the same index.
 */
using UnityEngine;

public class PlayerListClone : PlayerList
{
    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
       
        for (int i = 0; i < instance.Entries.Count; i++)
        {
            Entries[i].Copy(instance.Entries[i]);
        }
    }
}
