namespace Biped
{
    /// <summary>
    /// How UnitTestRoot maps the controllers of a unit-test level to its creatures.
    /// </summary>
    public enum UnitTestControllerMode
    {
        UTC_1_1,
        UTC_1_N,
        UTC_1_SWITCH,
        UTC_1_SPLIT,
        UTC_1_NS,
    }
}
