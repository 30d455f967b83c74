namespace Biped
{
    /// <summary>
    /// Scripted-AI command; the value is the command's slot in CreatureGoodInputAI.commandList
    /// (13 slots).
    /// </summary>
    public enum CreatureGoodInputAICommandType
    {
        /// <summary>
        /// Each value is the command's slot in commandList, so inserting or renumbering an entry
        /// moves every later command to a different slot. Values must stay 0 to 12 with none
        /// repeated.
        /// </summary>
        IDLE = 0,
        POINTTO = 1,
        POINTAT = 2,
        SINGLEFOOTSPIN = 3,
        STEPON = 4,
        WAVEAT = 5,
        WALKTO = 6,
        WALKALONGCURVE = 7,
        SQUATTO = 8,
        SQUATAT = 9,
        DOUBLEFOOTSPIN = 10,
        SLIDETO = 11,
        SLIDEALONGCURVE = 12,
    }

    /// <summary>
    /// Scripted-AI unit; the value is the unit's slot in CreatureGoodInputAI.unitList (6 slots).
    /// </summary>
    public enum CreatureGoodInputAIUnitType
    {
        /// <summary>
        /// The same rule holds for unitList. Values run 0 to 5, and a new unit needs a new slot
        /// rather than a reused number.
        /// </summary>
        IDLE = 0,
        POINTTO = 1,
        WALKTO = 2,
        STEPON = 3,
        SQUATTO = 4,
        SLIDETO = 5,
    }

    public enum CreatureGoodInputAIState
    {
        IDLE,
    }

    public enum CreatureGoodInputAIWaveAngleTransitionType
    {
        SIN,
        SQUARE,
    }

    public enum CreatureGoodInputAIIdleState
    {
        WALKTODESTINATION,
        RESTAATDESTINATION,
    }

    public enum CreatureGoodInputAIWalkToState
    {
        WALKTODESTINATION,
        RESTAATDESTINATION,
    }

    public enum CreatureGoodInputAISlideToState
    {
        SLIDETODESTINATION,
        RESTATDESTINATION,
    }

    public enum CreatureGoodInputAIStepOnState
    {
        WALKTODESTINATION,
        STEPONDESTINATION,
    }

    public enum CreatureGoodInputAIPointToState
    {
        WALKTODESTINATION,
        STEPONDESTINATION,
        POINTTODIRECTION,
    }

    public enum CreatureGoodInputAIPointAtState
    {
        WALKTODESTINATION,
        STEPONDESTINATION,
        POINTATTARGET,
    }

    public enum CreatureGoodInputAIWaveAtState
    {
        WALKTODESTINATION,
        STEPONDESTINATION,
        WAVEATTARGET,
    }

    /// <summary>
    /// SingleFootSpin moves through these in order, but both SPIN and STEPONDESTINATION can fall
    /// straight back to WALKTODESTINATION.
    /// </summary>
    public enum CreatureGoodInputAISingleFootSpinState
    {
        WALKTODESTINATION,
        STEPONDESTINATION,
        SPIN,
    }

    public enum CreatureGoodInputAIDoubleFootSpinState
    {
        WALKTODESTINATION,
        SPIN,
    }

    public enum CreatureGoodInputAISquatToState
    {
        WALKTODESTINATION,
        SQUATTODIRECTION,
    }

    public enum CreatureGoodInputAISquatAtState
    {
        WALKTODESTINATION,
        SQUATATTARGET,
    }

    public enum CreatureGoodInputAIWalkAlongCurveState
    {
        WALKTOCURVE,
        WALKALONGCURVE,
        REACH,
    }

    public enum CreatureGoodInputAISlideAlongCurveState
    {
        SLIDETOCURVE,
        SLIDEALONGCURVE,
        REACH,
    }
}
