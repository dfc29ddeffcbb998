/*
 * Base component for spawned objects. It caches their transform and audio source and, depending on
 * mDestroyMode, returns the object to the pool or destroys it mLifetime seconds after it is
 * enabled.
 */
using UnityEngine;

public class GameEntity : MonoBehaviour {

    public enum EntityDestroyMode { none, timedPool, timedDestroy };


    public EntityDestroyMode mDestroyMode;
    public float mLifetime = 1;

    protected Transform m_transform;
    protected AudioSource m_audioSource;
    protected bool m_initialized = false;
    protected float m_lifeTime = 0f;

    /// <summary>
    /// Must run before playSound or playRandomSound, because both use the cached AudioSource.
    /// </summary>
    public void Init() {
        m_transform = transform;
        m_audioSource = GetComponent<AudioSource>();
        m_initialized = true;
    }

    public void OnEnable() {
        if ( mDestroyMode != EntityDestroyMode.none ) {
            // Example: an mLifetime of 1 enabled at time 10 gives 11, and the object goes on the
            // first frame after that. Re-enabling a pooled object restarts the timer.
            m_lifeTime = Time.time + mLifetime;
        }
    }
    
    
    public void playSound( AudioClip clip ) {
        m_audioSource.PlayOneShot( clip );
    }

    public void playRandomSound( AudioClip[] clips ) {
        if ( clips.Length <= 0 ) return;
        // Random.Range with ints excludes the upper bound, so every index from 0 to Length-1 can
        // be picked.
        m_audioSource.PlayOneShot( clips[ Random.Range( 0, clips.Length ) ] );
    }

    public void Update() {

        // In mode none the timer stays 0 and the switch matches no case, so the object stays
        // alive.
        if ( Time.time > m_lifeTime ) {
            switch ( mDestroyMode ) {
                case EntityDestroyMode.timedPool: PoolManager.Despawn( this.gameObject ); break;
                case EntityDestroyMode.timedDestroy: Destroy( this.gameObject ); break;
            }
        }
    }
}
