/*
 * Keeps a character's aim-assist collider facing the local player. It switches the collider off
 * when the character is dead, is the local player, or is a teammate in team play.
 */
using UnityEngine;

public class SC_AimAssistHelper : MonoBehaviour {
    Collider m_collider;
    Character m_owner;
    Transform m_transform;

    /// <summary>
    /// Must be called before Update can do anything, because it caches the collider and the owner.
    /// </summary>
    public void Setup( Character owner ) {
        m_transform = transform;
        m_collider = GetComponent<Collider>();
        m_owner = owner;    
    }

    void Update() {
        if ( PlayerController.instance && m_owner ) {

            if ( m_owner.MyHp <= 0 || ( GAME.instance.CurrentMode.TeamPlay && m_owner.MyTeam == PlayerController.instance.MyTeam) || PlayerController.instance == m_owner ) {
                m_collider.enabled = false;
            } else {
                m_collider.enabled = true;
                Vector3 vec = PlayerController.instance.MyTransform.position;
                // Copying the helper's own height keeps LookAt turning it only around the vertical
                // axis.
                vec.y = m_transform.position.y;
                m_transform.LookAt( vec );
            }
        }
    }
}
