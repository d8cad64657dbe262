/// <summary>
/// Four helicopter kinds, numbered zero to three in declared order.
/// </summary>
public enum HeliType
{
    Basic,
    Medium,
    Heavy,
    Limited,
}
