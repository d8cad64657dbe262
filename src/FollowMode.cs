/// <summary>
/// Chooses whether FollowTargetCamera trails its target or only turns in place.
/// </summary>
public enum FollowMode
{
    Follow,
    RotateOnPlace,
}
