/// <summary>
/// How a mission ended. Undefined is the default value, which Mission reads as "not ended yet".
/// </summary>
public enum LevelResult
{
    Undefined,
    None,
    Succeed,
    Crashed,
    LeavedArea,
    TimeOut,
    Restared,
    Quit,
}
