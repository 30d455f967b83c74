using UnityEngine;

/// <summary>
/// Marker attribute for drawing an enum field as flags.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}
