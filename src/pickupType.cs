/// <summary>
/// Kinds of pickup: Health, Coin, Weapon or AttackPoint.
/// </summary>
public enum pickupType
{
    Health,
    Coin,
    Weapon,
    AttackPoint
}
