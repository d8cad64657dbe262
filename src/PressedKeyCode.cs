/// <summary>
/// Eight control inputs, each paired with a float Value by PressedKey.
/// </summary>
public enum PressedKeyCode
{
    EnginePowerUp,
    EnginePowerDown,
    TurnRightPressed,
    TurnLeftPressed,
    ElevatorUp,
    ElevatorDown,
    AileronRightPressed,
    AileronLeftPressed,
}
