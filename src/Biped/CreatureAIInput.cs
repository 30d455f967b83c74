/*
 * Holds the virtual stick values that AI logic writes for its creature; CreatureAIInputSystem
 * copies them into the creature's input each tick.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureAIInput : EntityComponent
    {
        public Creature creature;

        public Vector2 leftStick
        {
            get
            {
                return sticks[0];
            }
            set
            {
                sticks[0] = value;
            }
        }
        public Vector2 rightStick
        {
            get
            {
                return sticks[1];
            }
            set
            {
                sticks[1] = value;
            }
        }
        /// <summary>
        /// Index 0 backs leftStick and index 1 backs rightStick. Both start at zero, so a creature
        /// whose AI never writes them stays still.
        /// </summary>
        public Vector2[] sticks = new Vector2[] { Vector2.zero, Vector2.zero };

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // Looked up once in Init; the system reads creature.input through this reference every
            // tick.
            creature = GetComponent<Creature>();
        }
        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureAIInput;
    }
}
