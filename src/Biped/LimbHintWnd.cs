namespace Biped
{
    /// <summary>
    /// LimbHintUI Alignment
    /// </summary>
    public enum LimbHintAlignment
    {
        Right = 0,
        Left
    }

    /// <summary>
    /// Limb Hint Type
    /// </summary>
    public enum LimbHintType
    {
        /// <summary>
        /// None is last (5) rather than 0, so the default value is Cliff.
        /// </summary>
        Cliff = 0,
        Always,
        Lift,
        Joint,
        Constant,
        None
    }
}
