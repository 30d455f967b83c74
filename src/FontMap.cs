using System;
using TMPro;

/// <summary>
/// One language's font pair, a normal font and one for animated text.
/// </summary>
[Serializable]
public class FontMap
{
    public string lang;
    public TMP_FontAsset font;
    public TMP_FontAsset animation_font;
}
