/// <summary>
/// The two control schemes, stored in GlobalVals.game_controlMode.
/// </summary>
public enum ControlMode
{
    Touch,
    Tilt
}
