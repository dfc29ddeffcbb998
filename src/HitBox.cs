using UnityEngine;

public class HitBox : MonoBehaviour
{
    public Damageable MyOwner;

    void OnTakeDamage(PSK_DamageInfo info)
    {
        // A hitbox on the owner's own object already reaches the Damageable through SendMessage.
        if (MyOwner.gameObject != gameObject)
        {
            MyOwner.OnTakeDamage(info);
        }
    }
}
