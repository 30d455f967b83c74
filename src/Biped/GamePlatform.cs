/*
 * Abstract base for timed platforms: holds a curve ratio and a three-entry history of tick
 * offsets, and leaves movement state and direction to subclasses.
 */
using UnityEngine;
using Biped;

namespace Biped
{
    public abstract class GamePlatform : EntityLogicComponent
    {
        public bool loadSave = true;
        public float Ratio;
        public RecordHistoryProperty<int> tickOffSet = new RecordHistoryProperty<int>(3, 0);

        public abstract bool isMoving { get; }
        public abstract int moveDirection { get; }
    }
}
