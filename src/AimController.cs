/*
 * Provides aim assist. Each frame a thin sphere cast from the camera records "AI"-layer hits as
 * short-lived targets in the shared GlobalVals.aimAssist_potentialTargets list, and stale targets
 * are pruned. While any targets remain, the camera is slerped toward the one ranked closest to its
 * forward direction. The pull scales with mouse movement. The component disables itself at start,
 * so none of this runs until something enables it.
 */
using UnityEngine;

public class AimController : MonoBehaviour
{
    public LayerMask AimAssistCollisionMask;
    public RaycastHit playerToWorldCheck;
    float angle;
    Quaternion tmpQuat;
    public float _angleAssist = 15;

    //angle calculations for aimassist
    public Transform horizontalHanldler;

    void Start()
    {
        // Update stays off until another script sets enabled back to true.
        this.enabled = false;
    }

    void Update()
    {
        
        // Drops every expired or destroyed target; looping over a copy lets the list change.
        foreach (aimAssist_target enemy in GlobalVals.aimAssist_potentialTargets.ToArray())
        {
            if (enemy.timeStamp < Time.time || enemy.trans == null)
            {
                GlobalVals.aimAssist_potentialTargets.Remove(enemy);
            }
        }

        if (GlobalVals.aimAssist_potentialTargets.Count > 0)
        {
            UpdateAutoAim();
        }

        // The cast has radius 0.1 and range 25 from the camera, and only colliders in
        // AimAssistCollisionMask count.
        Physics.SphereCast(GlobalVals.CamTrans.position, 0.1f, GlobalVals.CamTrans.forward, out playerToWorldCheck, 25, AimAssistCollisionMask);
        // Hits closer than 1.5 units, or on any layer other than "AI", are ignored.
        if (playerToWorldCheck.collider != null)
            if (playerToWorldCheck.distance > 1.5f)
                if (LayerMask.LayerToName(playerToWorldCheck.transform.gameObject.layer) == "AI")
                {
                    aimAssist_target targ = GlobalVals.aimAssist_potentialTargets.Find(obj => obj.trans == playerToWorldCheck.transform);

                    if (targ != null)
                    {
                        // Each hit pushes the target's expiry 0.2 s past now, so a target drops
                        // out about 0.2 s after the cast last touched it.
                        targ.timeStamp = Time.time + 0.2f;
                    }
                    else
                    {
                        GlobalVals.aimAssist_potentialTargets.Add(new aimAssist_target(playerToWorldCheck.transform, Time.time + 0.2f));
                    }
                }
                else
                {
                    //no enemy hit
                }
    }

    public void UpdateAutoAim()
    {
        Transform trans_target = FindMostInLineTarget();

        // FindMostInLineTarget returns the camera itself when no target scored below 180, and here
        // that means there is no target.
        if (!trans_target || trans_target == GlobalVals.CamTrans)
            return;

        if (angle < _angleAssist)
        {
            // Strength is the absolute value of the sum of both mouse axes. With no mouse input
            // the slerp factor is zero and the camera is not pulled; equal and opposite axis moves
            // also cancel out.
            float aaStrength = Input.GetAxis("Mouse X") + Input.GetAxis("Mouse Y");

            if (aaStrength < 0)
            {
                aaStrength *= -1;
            }
            Quaternion atgRotation = Quaternion.LookRotation(trans_target.position - GlobalVals.CamTrans.position);
            // Example: at 60 fps with a strength of 0.5, the factor is 0.0167 × 0.5 × 30 ≈ 0.25,
            // so each frame covers about a quarter of the remaining rotation.
            GlobalVals.CamTrans.rotation = Quaternion.Slerp(GlobalVals.CamTrans.rotation, atgRotation, Time.deltaTime * aaStrength * 30);
        }
    }

    Transform FindMostInLineTarget()
    {
        Vector3 fwd = GlobalVals.CamTrans.TransformDirection(Vector3.forward);
        Quaternion fwdQuat = Quaternion.Euler(fwd);

        // Starts with a score of 180 and the camera as a sentinel; any target that scores lower
        // replaces it.
        float fwdAngle = 180;
        Transform trans_target = GlobalVals.CamTrans;

        // Walks the list backwards, so on equal angles the later-listed target, which is seen
        // first, is kept.
        for (int i = GlobalVals.aimAssist_potentialTargets.Count; i > 0; i--)
        {
            Transform temp_trans_target = GlobalVals.aimAssist_potentialTargets[i - 1].trans;

            Vector3 toTarget = temp_trans_target.position - GlobalVals.CamTrans.position;
            Quaternion toTargetQuat = Quaternion.FromToRotation(toTarget, fwd);

            float theAngle = Quaternion.Angle(fwdQuat, toTargetQuat);

            if (theAngle < fwdAngle)
            {
                fwdAngle = theAngle;
                trans_target = temp_trans_target;
            }
        }

        return trans_target;

    }
}
