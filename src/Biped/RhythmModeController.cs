/*
 * Enums for rhythm controller phases, beat grades, beat inputs, beat states and beat targets, plus
 * a per-player record of score, combo, beat count and grade.
 */
namespace Biped
{
    public enum RhythmControllerState
    {
        PREPARATION,
        PREWARM,
        START,
        ENDDELAY,
        END,
    }

    public enum RhythmBeatEvaluationType
    {
        GREAT,
        GOOD,
        OK,
        POOR,
        /// <summary>
        /// NONE comes last in both the grade and input enums, so their zero defaults are GREAT and
        /// SINGLEDOWN, not NONE.
        /// </summary>
        NONE,
    }

    public enum RhythmBeatInputType
    {
        SINGLEDOWN,
        DOUBLEDOWN,
        SINGLEUP,
        DOUBLEUP,
        NONE,
    }

    public enum RhythmBeatState
    {
        SLEEP,
        QUEUE,
        VANISH,
        DESTRUCTION,
    }

    public enum RhythmBeatTargetType
    {
        NORMAL,
        SPIN,
        HOLD,
    }

    public struct RhythmPlayerInfo
    {
        public int score;
        public int combo;
        public int beat;
        public RhythmBeatEvaluationType evaluationType;
    }
}
