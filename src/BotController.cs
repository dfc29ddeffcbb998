/*
 * Moves and fights for one networked enemy. Awake takes the bot's name from the same Enemies entry
 * that Character.Awake uses for its avatar, adds the bot to BotsManager.AllBOTS and, on the owning
 * client, places it at a spawn point; OnDestroy takes it out of that list again. RunAI picks the
 * nearest living character of another team from the players and bots together, or else the nearest
 * defence point. It turns and steps toward that goal, then sets the weapon trigger for this frame.
 * After death only the master client removes the object, RemoveDelay seconds later.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// A survival enemy, a scene object run by BotsManager on the master client.
/// </summary>
public class BotController : Character
{
    public float TurnSpeed = 360f;
    public float RemoveDelay = 3f;

    protected override void Awake()
    {
        base.Awake();
        // base.Awake has already run, so photonView and its instantiationData are available; index
        // 0 is the same avatar index Character uses.
        MyNickname = GAME.instance.Enemies[(int)photonView.instantiationData[0]].name;
        BotsManager.instance.AllBOTS.Add(this);

        if (photonView.isMine)
        {
            // Only the owner asks GameManager for a spawn point; other copies get the pose through
            // Character's serialization.
            GameManager.instance.GetSpawn(MyTransform);
        }
    }

    void OnDestroy()
    {
        if (BotsManager.instance)
        {
            BotsManager.instance.AllBOTS.Remove(this);
        }
    }

    protected override void OnDied()
    {
        // Releases the trigger so a dead bot stops firing; RunAI also returns early once MyHp is
        // 0.
        GetCurrentWeapon().TriggerPressed = false;
        if (SurvivalManager.instance)
        {
            SurvivalManager.instance.OnEnemyDied(this);
        }
        if (PhotonNetwork.isMasterClient)
        {
            // With the default RemoveDelay of 3, the body stays for 3 seconds before
            // PhotonNetwork.Destroy removes it on every client.
            Invoke("Remove", RemoveDelay);
        }
    }

    void Remove()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    /// <summary>
    /// Turns to the nearest living character of another team, closes in to the weapon's
    /// MinEffectiveRange and fires once it faces it within MaxEffectiveRange. With nobody to
    /// fight it walks to the nearest defence point.
    /// </summary>
    public void RunAI()
    {
        Weapon weapon = GetCurrentWeapon();
        // The trigger is cleared at the start of every call, so it stays pressed only while the
        // final assignment keeps finding a target in range; every early return leaves it released.
        weapon.TriggerPressed = false;
        if (MyHp <= 0)
            return;

        Character target = null;
        float nearest = float.MaxValue;
        // Players and bots are searched as one sequence, so bots on another team are targets too;
        // dead and same-team characters are skipped, and on equal distances the first one found is
        // kept.
        foreach (Character c in GameManager.instance.AllPlayers.Concat<Character>(BotsManager.instance.AllBOTS))
        {
            float dist = TOOLS.Distance(MyTransform.position, c.MyTransform.position);
            if (c.MyHp > 0 && c.MyTeam != MyTeam && dist < nearest)
            {
                nearest = dist;
                target = c;
            }
        }

        Vector3 goal;
        float stopDistance = 1f;
        if (target)
        {
            goal = target.MyTransform.position;
            // With a target, the bot stops at the weapon's MinEffectiveRange instead of 1 unit and
            // aims its crosshair at the target's eye point.
            stopDistance = weapon.MinEffectiveRange;
            CrosshairPosition = target.BulletOrigin.position;
        }
        else
        {
            // The Where clause drops destroyed points through Unity's null test; with no point
            // left, the bot does nothing this frame.
            BotItemOfInterest point = BotItemOfInterest.DefencePoints.Where(p => p).OrderBy(p => TOOLS.Distance(MyTransform.position, p.transform.position)).FirstOrDefault();
            if (!point)
                return;
            goal = point.transform.position;
        }

        Vector3 toGoal = goal - MyTransform.position;
        // Height is dropped, so turning, moving and the range test all use horizontal distance
        // only.
        toGoal.y = 0f;
        float distance = toGoal.magnitude;
        // Under 0.01 units the direction is too short to look along, so the bot stops here with
        // its trigger released.
        if (distance < 0.01f)
            return;

        MyTransform.rotation = Quaternion.RotateTowards(MyTransform.rotation, Quaternion.LookRotation(toGoal), TurnSpeed * Time.deltaTime);
        if (distance > stopDistance)
        {
            // The step is capped at what is left before stopDistance, so the bot never overshoots:
            // with MoveSpeed 4, deltaTime 0.05 and 0.1 left, it moves 0.1 instead of 0.2.
            MyTransform.position += toGoal / distance * Mathf.Min(MoveSpeed * Time.deltaTime, distance - stopDistance);
        }

        // Fires only at a target within MaxEffectiveRange and within 10 degrees of straight ahead;
        // while it is still turning toward the target, the trigger stays off.
        weapon.TriggerPressed = target && distance <= weapon.MaxEffectiveRange && Vector3.Angle(MyTransform.forward, toGoal) < 10f;
    }
}
