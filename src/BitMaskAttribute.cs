/*
 * Marks a field for the inspector and carries a System.Type passed to its constructor.
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute {
	
    public System.Type propType;
    public BitMaskAttribute(System.Type aType) {
        propType = aType;
    }
}
