namespace Biped
{
    /// <summary>
    /// A collectible; OnTaken is raised with the collected count when it is taken.
    /// </summary>
    public class CollectItem : EntityLogicComponent
    {
        public SwitchEvent OnTaken = new SwitchEvent();

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_CollectItem; } }
    }
}
