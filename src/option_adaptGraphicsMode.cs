/*
 * On Start, when destroy is set, removes its GameObject unless the graphics mode is Ultra. When
 * destroy is not set, it swaps the Renderer's material for basicMaterial in Low mode.
 */
using UnityEngine;

public class option_adaptGraphicsMode : MonoBehaviour
{

    public bool destroy;
    public Material basicMaterial;

    // Use this for initialization
    void Start()
    {
        if(destroy)
        {
            if(GlobalVals.game_graphicMode!=GraphicsMode.Ultra)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            //update material for too low setting
            if (GlobalVals.game_graphicMode == GraphicsMode.Low)
            {
                GetComponent<Renderer>().material = basicMaterial;
            }
        }
    }

}
