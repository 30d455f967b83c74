/*
 * Base for vehicle drive logic: Vehicle calls the empty virtual TickFixedUpdate each entity tick,
 * and subclasses override it.
 */
using UnityEngine;

namespace Biped
{
    public class IVehicleController : MonoBehaviour
    {
        public virtual void TickFixedUpdate()
        {
        }
    }

}
