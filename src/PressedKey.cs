/// <summary>
/// A struct, so List.Find returns a default with Value 0 when no key matches.
/// </summary>
public struct PressedKey
{
    public PressedKeyCode Code;
    public float Value;
}
