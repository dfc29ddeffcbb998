/*
 * Keeps only the control scheme that matches the chosen ControlMode. In OnEnable, a component
 * whose type differs deactivates its own GameObject, and so does any component in the editor or
 * the Windows player when GlobalVals.DEBUG_CONTROLS is set. Otherwise it caches the matching
 * TouchPad or TiltInput, and OnGameOver destroys it.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Controls : MonoBehaviour
{

    public ControlMode type;
	TouchPad Pad;
	TiltInput Stick;

	void OnEnable()
	{
		if(type!=GlobalVals.game_controlMode || (GlobalVals.DEBUG_CONTROLS && (Application.isEditor || Application.platform==RuntimePlatform.WindowsPlayer)))
		{
			gameObject.SetActive(false);
			return;
		}
		else{
			switch(type)
			{
			case ControlMode.Touch:
				{
					Pad=GetComponent<TouchPad>();
					break;
				}
			case ControlMode.Tilt:
				{
					Stick=GetComponent<TiltInput>();
					break;
				}
			}
		}
	}

    void OnGameOver()
    {
        Destroy(gameObject);
    }

    void Update()
    {
    }

}
