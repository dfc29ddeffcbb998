/// <summary>
/// Graphics quality levels, stored in GlobalVals.game_graphicMode.
/// </summary>
public enum GraphicsMode
{
    Low,
    Medium,
    Ultra
}
