/// <summary>
/// The kinds of game: Solo, DeathMatch or Survival.
/// </summary>
public enum GameType
{
    Solo,
    DeathMatch,
    Survival
}
