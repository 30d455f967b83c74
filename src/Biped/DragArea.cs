/*
 * Area of type DRAG holding one DragParam value per instance.
 */
using UnityEngine;

namespace Biped
{
    public class DragArea : Area
    {
        public DragParam drag;

        public override AreaType areaType { get { return AreaType.DRAG; } }
    }
}
