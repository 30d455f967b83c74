/*
 * Marker inspector attribute with no data; its parameterless constructor does nothing.
 */
using UnityEngine;

public class InspectableScriptableObjectAttribute : PropertyAttribute 
{
	public InspectableScriptableObjectAttribute() {}
}
