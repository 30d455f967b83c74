/*
 * Serializable description of one scripted movement step. It holds the mode and how long it runs,
 * and the angle or yaw speed that mode needs. It also holds the pace settings applied when the
 * move starts, plus a second set of intensity and pace values that CreaturePathAI hands to
 * CreatureAI while following the path after the duration has run out.
 */
namespace Biped
{
    [System.Serializable]
    public struct CreatureAtomMove
    {
        public AIMoveType moveType;

        public float durationTime;
        public float forwardAngle;
        public float rotateSpeed;
        public float inputIntensity;
        public float currentPaceTime;
        public int currentPaceSegmentCount;
        public float nextMoveIntensity;
        public float nextMovePaceTime;
        public int nextMovePaceSegmentCount;
        public float nextMovePaceWidth;
        /// <summary>
        /// Sets the defaults: intensity 1, pace time 1, zero segments so PaceRatio is a continuous
        /// ramp, and pace width 0.2. default(CreatureAtomMove) instead leaves every field zero,
        /// including both pace times.
        /// </summary>
        public CreatureAtomMove(AIMoveType mt, float dT)
        {
            moveType = mt;
            durationTime = dT;
            forwardAngle = 0f;
            rotateSpeed = 0f;

            inputIntensity = 1f;
            nextMoveIntensity = 1f;
            currentPaceSegmentCount = 0;
            currentPaceTime = 1f;

            nextMovePaceTime = 1f;
            nextMovePaceSegmentCount = 0;
            nextMovePaceWidth = 0.2f;
        }
    }
}
