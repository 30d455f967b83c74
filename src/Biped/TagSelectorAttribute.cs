/*
 * Field marker attribute with one flag, UseDefaultTagFieldDrawer, which is false by default.
 */
using UnityEngine;

namespace Biped
{

    public class TagSelectorAttribute : PropertyAttribute
    {
        public bool UseDefaultTagFieldDrawer = false;
    }
}
