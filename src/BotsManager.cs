using UnityEngine;
using System.Collections.Generic;

public class BotsManager : MonoBehaviour
{
    public static BotsManager instance;

    public List<BotController> AllBOTS = new List<BotController>();

    void Awake()
    {
        instance = this;
    }

    // Only the master runs the bots; the others see them through their views.
    void Update()
    {
        if (!PhotonNetwork.isMasterClient || GAME.instance.CurrentState != GameState.Playing)
            return;

        for (int i = 0; i < AllBOTS.Count; i++)
        {
            AllBOTS[i].RunAI();
        }
    }
}
