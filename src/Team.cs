// Players join as 0 (GameManager) and survival enemies as 2 (SurvivalManager).
public enum Team
{
    Players = 0,
    Enemies = 2
}
