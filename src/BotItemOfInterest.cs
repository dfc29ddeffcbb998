using UnityEngine;
using System.Collections.Generic;

public class BotItemOfInterest : Photon.MonoBehaviour
{
    // Points that bots head for while no enemy is alive.
    public static List<BotItemOfInterest> DefencePoints = new List<BotItemOfInterest>();

    public bool Active;
    public pickupType Class;

    public void AddPoint_Defence()
    {
        DefencePoints.Add(this);
    }

    void OnDestroy()
    {
        DefencePoints.Remove(this);
    }
}
