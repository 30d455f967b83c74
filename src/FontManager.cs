using System.Collections.Generic;
using UnityEngine;
using TMPro;


/// <summary>
/// Holds the per-language font list, filled in the inspector.
/// </summary>
public class FontManager : MonoBehaviour
{
    public List<FontMap> config = new List<FontMap>();
}
