/// <summary>
/// The two stick axes, horizontal and vertical, as named values.
/// </summary>
public enum EJoystickAxis
{
    Horizontal,
    Vertical,
}
