namespace Biped
{
    /// <summary>
    /// One camera switch that CameraChangeMessage carries: the entity whose camera takes over, its
    /// priority, and the time, which is sent with a step of 1/500.
    /// </summary>
    public struct CameraChange
    {
        public uint entityId;
        public int Priority;
        public float time;
    }
}
