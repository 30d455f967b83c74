namespace Biped
{
    /// <summary>
    /// The sound and VFX of one segment and direction of an automatic moving block.
    /// </summary>
    [System.Serializable]
    public class AutomaticMovingBlockEffectInfo
    {
        public int direction;
        public int segmentIndex;
        public string soundName;
        public VFXTrigger vfxTrigger;
    }
}
