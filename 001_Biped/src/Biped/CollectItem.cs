using UnityEngine.Events;

namespace Biped
{
    /// <summary>
    /// A collectible; OnTaken is raised with the collected count when it is taken.
    /// </summary>
    public class CollectItem : EntityLogicComponent
    {
        public UnityEvent<int> OnTaken = new UnityEvent<int>();

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_CollectItem; } }
    }
}
