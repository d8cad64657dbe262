/// <summary>
/// Tells the left stick from the right one, and Scenes builds one of each.
/// </summary>
public enum EJoystickType
{
    Left,
    Right,
}
