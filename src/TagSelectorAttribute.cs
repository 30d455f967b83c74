/*
 * Inspector attribute with one flag, UseDefaultTagFieldDrawer, which is false by default.
 */
using UnityEngine;

public class TagSelectorAttribute : PropertyAttribute
{
    public bool UseDefaultTagFieldDrawer = false;
}
