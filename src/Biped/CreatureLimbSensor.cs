/*
 * Gives a CreatureSensor per-limb access to the leg and foot AreaSensors. It reads them from the
 * creature's limb at limbIndex on each access instead of holding its own references.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureLimbSensor {
        public CreatureSensor sensor;
        public int limbIndex = -1;

        public AreaSensor legSensor {
            get {
                return sensor.creature.limbs[limbIndex].legSensor;
            }
        }
        public AreaSensor footSensor {
            get {
                return sensor.creature.limbs[limbIndex].footSensor;
            }
        }

        public CreatureLimbSensor(CreatureSensor cS, int cLI) {
            sensor = cS;
            limbIndex = cLI;
        }
    }
}
