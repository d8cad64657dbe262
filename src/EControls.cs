/// <summary>
/// The four flight controls, Throttle, Rudder, Elevator and Aileron, as values.
/// </summary>
public enum EControls
{
    Throttle,
    Rudder,
    Elevator,
    Aileron,
}
