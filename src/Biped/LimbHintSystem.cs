/*
 * Sets each creature's limb hint from the limb hint area reported by its active sensor. On the
 * tick after a non-constant area was seen, it puts all players back to Cliff.
 */
using UnityEngine;

namespace Biped
{
    public class LimbHintSystem : EntityLogicSystem
    {
        /// <summary>
        /// inConstant holds the constant flag of the last area handled; changed marks that some
        /// area was applied since the last reset.
        /// </summary>
        private bool inConstant;
        private bool changed;

        private CreatureRegisterSystem registerSys;

        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
        }

        public override void LevelInit(Level level)
        {
            base.LevelInit(level);

            // Fetched here, so Tick relies on LevelInit having run first.
            registerSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_LimbHintSystem;
        }

        public override void Tick(int tickID)
        {

            // The reset runs before the sensor scan, so a creature still inside an area gets its
            // hint set again in the same tick.
            if (!inConstant && changed && registerSys.register && registerSys.register.players != null)
            {
                for (int i = 0; i < registerSys.register.players.Count; i++)
                {
                    (registerSys.register.players[i].GetCreatureComponent(CreatureComponentType.CCT_LimbHint) as CreatureLimbHint).type = LimbHintType.Cliff;
                }
                changed = false;
            }

            var iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_AreaSensor);
            while (iter.MoveNext())
            {
                var aSensor = iter.Current as AreaSensor;

                if (aSensor.aoiActive && aSensor.rig)
                {
                    var lhArea = aSensor.GetArea(AreaType.LIMBHINT) as LimbHintArea;

                    if (!lhArea || !aSensor.creature)
                    {
                        continue;
                    }

                    var lhComp = aSensor.creature.GetCreatureComponent(CreatureComponentType.CCT_LimbHint) as CreatureLimbHint;

                    if (lhComp)
                    {
                        lhComp.type = lhArea.hintType;
                    }

                    // This flag is shared by all sensors, so the last one handled decides whether
                    // the next reset is skipped.
                    inConstant = lhArea.constant;
                    changed = true;
                }
            }
        }

    }


}
