/// <summary>
/// Loop mode of a TimeLooper; sent as an int in its stream encoding.
/// </summary>
public enum LooperType
{
    LT_ONCE,
    LT_STOP,
    LT_LOOP,
    LT_INVERSE_ONCE,
    LT_PINGPANG,
}
