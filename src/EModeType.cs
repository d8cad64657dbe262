/// <summary>
/// Four numbered modes, Mode1 to Mode4, valued 0 to 3.
/// </summary>
public enum EModeType
{
    Mode1,
    Mode2,
    Mode3,
    Mode4,
}
