/// <summary>
/// Whether a weapon is of the Projectile or the Melee type.
/// </summary>
public enum WeaponType
{
    Projectile,
    Melee
}
