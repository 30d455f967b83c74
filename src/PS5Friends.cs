/// <summary>
/// Plain class that declares no fields or methods.
/// </summary>
public class PS5Friends
{
    
}
