/*
 * Map menu that spawns one MapButton per entry in GAME.instance.Maps under ContentHolder at Start.
 * Choosing a button sets that map on GAME and then joins or creates a match.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuChooseMap : UiBase
{
    public Transform ContentHolder;
    public GameObject   prefMapButton;

    void Start()
    {
        for (int i = 0; i < GAME.instance.Maps.Count; i++)
        {
            var spawn = Instantiate(prefMapButton, ContentHolder);
            spawn.GetComponent<MapButton>().Setup(GAME.instance.Maps[i]);
        }
    }

    void Update()
    {

    }

    public void ChooseMap(MapButton mb)
    {
        GAME.instance.SetMap(mb.myMap);
        GAME.instance.JoinOrCreateMatch();
    }
}
