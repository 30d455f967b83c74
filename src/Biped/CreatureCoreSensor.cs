/*
 * Wraps a CreatureSensor and exposes the core area sensor reached through that sensor's creature.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureCoreSensor
    {
        public CreatureSensor sensor;
        
        public CreatureCoreSensor(CreatureSensor cS)
        {
            sensor = cS;
        }

        public AreaSensor coreSensor => sensor.creature.core.coreSensor;
    }
}
