// Stand-in for the projected-decal library (renamed PelbeRa.Decals in the game): ProjectionRenderer,
// Projection, Printer, PropertyType and DynamicDecalMask. Nothing is drawn. A renderer holds its tiling,
// offset and numbered colour/float properties as they are set; UpdateProperties and Print draw nothing.
// The library's own property struct is the game's ProjectionProperty.cs, which this assembly cannot see,
// so a renderer keeps its properties as ProjectionRenderer.Property.
using System;
using UnityEngine;

namespace PelbeRa.Decals
{
    public enum PropertyType
    {
        Color,
        Float,
        Combo
    }

    [Serializable]
    public class Projection
    {
        public Material[] Forward = new Material[0];
    }

    public class ProjectionRenderer : MonoBehaviour
    {
        [Serializable]
        public struct Property
        {
            public Color color;
            public float value;
        }

        public Projection Projection = new Projection();
        public Vector2 Tiling = Vector2.one;
        public Vector2 Offset = Vector2.zero;
        public Property[] Properties = new Property[0];

        private void Ensure(int index)
        {
            if (index >= Properties.Length)
            {
                Array.Resize(ref Properties, index + 1);
            }
        }

        public void SetColor(int index, Color color)
        {
            Ensure(index);
            Properties[index].color = color;
        }

        public void SetFloat(int index, float value)
        {
            Ensure(index);
            Properties[index].value = value;
        }

        public void UpdateProperties()
        {
        }
    }

    public abstract class Printer : MonoBehaviour
    {
        public void Print(Vector3 position, Quaternion rotation, Transform surface, int layer)
        {
        }
    }

    public class DynamicDecalMask : MonoBehaviour
    {
        public float maskValue = 1f;

        public float GetCurrentMaskValue()
        {
            return maskValue;
        }
    }
}
