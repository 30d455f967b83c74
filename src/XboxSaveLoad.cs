/// <summary>
/// Subclasses BipedSaveLoad without adding or overriding any members.
/// </summary>
public class XBoxSaveLoad : BipedSaveLoad
{
}
