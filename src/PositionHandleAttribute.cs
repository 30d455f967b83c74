/*
 * Field-only inspector attribute, tagged through PropertyType for Vector3, that records which
 * space a position handle uses and whether the value is an offset. The first constructor fixes the
 * space directly. The second names a field to read the space from and leaves transformSpace at
 * World.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
[PropertyType(typeof(Vector3))]
public class PositionHandleAttribute : PropertyAttribute
{
    public Space                transformSpace;
    public bool                 offset;
    public string               spaceFieldName;

    public PositionHandleAttribute(Space s, bool offset = false)
    {
        transformSpace  = s;
        spaceFieldName  = "";
        this.offset     = offset;
    }

    public PositionHandleAttribute(string refSpaceFieldName, bool offset = false)
    {
        transformSpace              = Space.World;
        spaceFieldName              = refSpaceFieldName;
        this.offset                 = offset;
    }
}
