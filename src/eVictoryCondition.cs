/// <summary>
/// Victory conditions: Kills or Waves.
/// </summary>
public enum eVictoryCondition
{
    Kills,
    Waves
}
