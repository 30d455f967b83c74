namespace Biped
{
    /// <summary>
    /// Entity component slot of a timed collect group.
    /// </summary>
    public class TimeLimitCollectGroup : EntityLogicComponent
    {
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_TimeLimitCollectGroup; } }
    }
}
