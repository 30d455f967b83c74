/*
 * Teleports both players to a numbered checkpoint from the console. Execute finds the checkpoint
 * area and moves each player creature to its boy or girl spot, fixing sub-level membership when
 * needed. It then resets that checkpoint's respawnable entities and the first double leash. The
 * checkpoint iterator is reused after its search loop, so the order of these steps matters.
 */
using System;

namespace Biped.GameCmd
{
    public class SimpleMoveToCheckPointCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_SIMPLEMOVE;
            }
        }

        protected override bool Execute(string[] args)
        {
            if (args.Length > 1)
            {
                // Non-numeric input throws, and a negative number returns true without moving
                // anyone.
                int number = int.Parse(args[1]);
                if (number >= 0)
                {
                    ECS.EntityComponentIterator creatureIter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);

                    ECS.EntityComponentIterator checkpointIter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Area);
                    UnityEngine.Vector3 boyPos = UnityEngine.Vector3.zero;
                    UnityEngine.Vector3 girlPos = UnityEngine.Vector3.zero;
                    int subLv = 0;
                    // Takes the first checkpoint area whose nCkpAreaIndex equals the number. For
                    // "mv 4" that is checkpoint 4's position plus its boy and girl offsets.
                    while (checkpointIter.MoveNext())
                    {
                        if ((checkpointIter.Current as Area).areaType == AreaType.CHECKPOINT)
                        {
                            CheckPointArea checkpoint = checkpointIter.Current as CheckPointArea;
                            if (number.Equals(checkpoint.nCkpAreaIndex))
                            {
                                boyPos = checkpoint.transform.position + checkpoint.boyOffset;
                                girlPos = checkpoint.transform.position + checkpoint.girlOffset;
                                subLv = checkpoint.subLv;
                                break;
                            }
                        }
                    }
                    // Success is judged by boyPos no longer being Vector3.zero, so a match whose
                    // boy position is exactly the origin takes the false branch.
                    if (!boyPos.Equals(UnityEngine.Vector3.zero))
                    {
                        while (creatureIter.MoveNext())
                        {
                            Creature creature = creatureIter.Current as Creature;
                            if (creature.IsPlayer)
                            {
                                // Boys go to boyPos; girls and any other gender go to girlPos.
                                // Rotation is reset to identity.
                                if (creature.playerGender == PlayerGender.PG_Boy)
                                {
                                    creature.TransformToPosition(boyPos, UnityEngine.Quaternion.identity);
                                }
                                else if (creature.playerGender == PlayerGender.PG_Girl)
                                {
                                    creature.TransformToPosition(girlPos, UnityEngine.Quaternion.identity);
                                }
                                else
                                {
                                    creature.TransformToPosition(girlPos, UnityEngine.Quaternion.identity);
                                }

                                // For a checkpoint inside a sub level, the sub level system is
                                // flagged for update, the player is placed in subLv, and the
                                // player's sensor is cleared.
                                if (subLv > 0)
                                {
                                    SubLevelSystem srs = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
                                    if (srs != null) srs.SetNeedUpdateFlag();
                                    SubLevelSystem.UpdateCreatureSubLevel(creature, subLv);
                                    if (creature.sensor) creature.sensor.Clear();
                                }
                            }
                        }

                        // The loop's checkpoint variable is out of scope here, so it is read back
                        // from the iterator. The iterator still rests on the match because the
                        // loop broke there.
                        CheckPointArea checkPoint = checkpointIter.Current as CheckPointArea;
                        // Entities respawn only when accessMode includes ENTITY and triggerMode is
                        // ALL. Each non-null entry gets the transform at its list index, then
                        // returns to idle through OnIdle.
                        if ((checkPoint.accessMode & CheckPointAreaAccessMode.ENTITY) != 0)
                        {
                            UnityEngine.Transform trans;
                            foreach (var entityRespawn in checkPoint.entityRespawnList)
                            {
                                if (entityRespawn 
                                    && checkPoint.triggerMode == CheckPointAreaTriggerMode.ALL
                                    )
                                {
                                    // IndexOf returns the first position of the object, so
                                    // entityTransformList must line up with entityRespawnList
                                    // index for index.
                                    trans = checkPoint.entityTransformList[checkPoint.entityRespawnList.IndexOf(entityRespawn)];
                                    if (trans)
                                    {
                                        entityRespawn.respawnPos = trans.position;
                                        entityRespawn.respawnRot = trans.rotation;
                                        entityRespawn.OnIdle();
                                    }
                                }
                            }
                        }

                        // Only the first SimpleDoubleLeash found is reset; if none exists, this
                        // step is skipped.
                        var iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_SimpleDoubleLeash);
                        SimpleDoubleLeash rope = null;
                        while (iter.MoveNext())
                        {
                            rope = iter.Current as SimpleDoubleLeash;
                            break;
                        }
                        if (rope) rope.ResetRopeTransform();

                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public override string CommadHeader()
        {
            return "mv";
        }

        protected override string GetHelper()
        {
            return "mv number.";
        }

        protected override string GetRespInfo()
        {
            return "";
        }
    }
}
