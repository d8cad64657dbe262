/// <summary>
/// The level being played and how it ended; Game keeps one in a static field written in place.
/// </summary>
public struct LevelInfo
{
    public LevelResult Result;
    public int Index;
}
