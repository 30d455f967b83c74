/*
 * An area of type LIMBHINT whose hint type ChangeType sets from a raw integer.
 */
using UnityEngine;
using DG.Tweening;

namespace Biped
{
    public class LimbHintArea : Area
    {
        public LimbHintType hintType;
        public bool constant;
        public override AreaType areaType { get { return AreaType.LIMBHINT; } }

        public void ChangeType(int value)
        {
            hintType = (LimbHintType)value;
        }

    }
}
