/*
 * A serializable grid of motion units, stored as rows that each hold their own columns array, so
 * rows can differ in length.
 */
using UnityEngine;

namespace Biped
{
    [System.Serializable]
    public class CreatureDefaultMotionUnitMatrix
    {
        [System.Serializable]
        public class CreatureDefaultMotionUnitRow
        {
            public CreatureDefaultMotionUnit[] columns;
        }

        public CreatureDefaultMotionUnitRow[] rows;
    }
}
