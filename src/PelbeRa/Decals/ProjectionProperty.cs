/*
 * Holds one material property override for a projection, identified by a name and a numeric ID.
 * Which constructor builds it sets its type: a colour, a float, or both as a combo.
 */
using System;
using UnityEngine;

namespace PelbeRa.Decals {

    [Serializable]
    public struct ProjectionProperty {

        public string name;
        public int nameID;
        public PropertyType type;
        public Color color;
        public float value;
        public bool enabled;

        public ProjectionProperty(string Name, int ID, Color Color)
        {

            name = Name;
            nameID = ID;
            type = PropertyType.Color;
            color = Color;
            value = 0;
            // Every constructor starts the property disabled, whatever values it is given.
            enabled = false;

        }

        public ProjectionProperty(string Name, int ID, float Value)
        {

            name = Name;
            nameID = ID;
            type = PropertyType.Float;
            // A float-only property still carries white in its unused colour slot.
            color = Color.white;
            value = Value;
            enabled = false;

        }

        public ProjectionProperty(string Name, int ID, Color Color, float Value)
        {

            name = Name;
            nameID = ID;
            type = PropertyType.Combo;
            color = Color;
            value = Value;
            enabled = false;

        }

    } // struct ProjectionProperty

} // namespace PelbeRa.Decals
