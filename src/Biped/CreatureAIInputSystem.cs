/*
 * Each tick, copies the two stick values of every active CreatureAIInput into its creature's
 * CreatureInput. The other two limb values are set to zero, and the camera direction is fixed to
 * world forward.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureAIInputSystem : EntityLogicSystem
    {
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_CreatureAIInputSystem;
        }

        public override void Tick(int tickID)
        {
            ECS.EntityComponentIterator itera = ecs.GetComponentIterator(EntityComponentType.ECT_CreatureAIInput);
            while (itera.MoveNext())
            {
                CreatureAIInput aiinput = (CreatureAIInput)itera.Current;
                // Inactive components are skipped, so their creature keeps whatever limb input it
                // had on its last active tick.
                if (!aiinput.aoiActive)
                {
                    continue;
                }

                CreatureInput input = aiinput.creature.input;
                FillLimbInputInfo(input, aiinput);
            }
        }

        protected void FillLimbInputInfo(CreatureInput input, CreatureAIInput aiinput)
        {
            input.leftLimb.info = new CreatureLimbInputInfo(aiinput.leftStick, 0, 0);
            input.rightLimb.info = new CreatureLimbInputInfo(aiinput.rightStick, 0, 0);
            // AI creatures get Vector3.forward as their camera direction regardless of which way
            // the creature faces.
            input.cameraForward = Vector3.forward;
        }
    }
}
