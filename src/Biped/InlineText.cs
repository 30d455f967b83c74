namespace Biped
{
    /// <summary>
    /// Text that shows sprites inline; its tags are read by the IParser implementations.
    /// </summary>
    public class InlineText : UnityEngine.UI.Text
    {
    }
}
