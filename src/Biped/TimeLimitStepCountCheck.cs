namespace Biped
{
    /// <summary>
    /// Entity component slot of a timed step-count check.
    /// </summary>
    public class TimeLimitStepCountCheck : EntityLogicComponent
    {
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_TimeLimitStepCountCheck; } }
    }
}
