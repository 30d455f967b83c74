/// <summary>
/// How a leash is drawn: bent through its leash point, or straight.
/// </summary>
public enum LeashType
{
    LINE,
    CURVE,
}
