/*
 * Each frame, turns this object toward the point under the mouse, raised by verticalOffset, when
 * the camera ray hits something.
 */
using UnityEngine;

public class psk_demo_lookAt : MonoBehaviour {

	public float verticalOffset;
	void Update () {
		Ray mRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit mHit;
		if(Physics.Raycast(mRay , out mHit , 10000))
		{
			transform.LookAt(new Vector3(mHit.point.x,mHit.point.y + verticalOffset, mHit.point.z));
		}
	}
}
