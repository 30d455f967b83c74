/*
 * Console command that teleports the player creatures to a numbered checkpoint. Execute finds the
 * checkpoint area whose index matches args[1] and builds a boy and a girl position from its
 * transform plus offsets. It moves each player creature to the position for its gender with
 * identity rotation, applies the checkpoint's sublevel when it is above zero, and then resets the
 * first SimpleDoubleLeash's rope. A false result makes ExecuteCmd show the usage text, and a
 * successful run has an empty response.
 */
using System;
using UnityEngine;

namespace Biped.GameCmd
{
    public class MoveToCheckPointCmd : IGameCommand
    {
        public override GameCommadType cmdType { get { return GameCommadType.CMD_MOVETOCHECKPOINT; } }
        
        protected override bool Execute(string[] args)
        {
            // args[1] holds the checkpoint index, so with fewer than two entries the command
            // fails.
            if (args.Length > 1)
            {
                // int.Parse throws on non-numeric input rather than making the command return
                // false.
                int dstCheckpointIndex = int.Parse(args[1]);
                // A negative index skips all of the work and still returns true.
                if (dstCheckpointIndex >= 0)
                {
                    ECS.EntityComponentIterator creatureIter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
                    ECS.EntityComponentIterator areaIter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Area);

                    Vector3 bVec = Vector3.zero ; // boy
                    Vector3 gVec = Vector3.zero ; // girl 

                    int sublv = 0;

                    // Stops at the first checkpoint with a matching index. For example, index 3 at
                    // position (10,0,0) with boy offset (1,0,0) gives bVec (11,0,0).
                    while (areaIter.MoveNext())
                    {
                        var area = (Area)areaIter.Current;
                        if ( area.areaType == AreaType.CHECKPOINT )
                        {
                            CheckPointArea checkPoint = (CheckPointArea)area;
                            if (dstCheckpointIndex == checkPoint.nCkpAreaIndex)
                            {
                                Debug.Log(checkPoint.boyOffset);
                                bVec = checkPoint.transform.position + checkPoint.boyOffset;
                                gVec = checkPoint.transform.position + checkPoint.girlOffset;
                                sublv = checkPoint.subLv;
                                break;
                            }
                        }
                    }

                    // A zero bVec stands for no checkpoint found, so a checkpoint whose boy
                    // position lands exactly on the world origin is treated the same way and the
                    // command fails.
                    if (!bVec.Equals(Vector3.zero))
                    {
                        while (creatureIter.MoveNext())
                        {
                            Creature creature = (Creature)creatureIter.Current;
                            if (creature.IsPlayer)
                            {
                                // Player creatures with neither gender value go to the girl
                                // position.
                                if (creature.playerGender == PlayerGender.PG_Boy)
                                {
                                    creature.MoveToPosition(bVec, Quaternion.identity);
                                }
                                else if (creature.playerGender == PlayerGender.PG_Girl)
                                {
                                    creature.MoveToPosition(gVec, Quaternion.identity);
                                }
                                else
                                {
                                    creature.MoveToPosition(gVec, Quaternion.identity);
                                }
                                // sublevel change
                                if (sublv > 0)
                                {
                                    // A sublevel of 0 leaves the creature's sublevel unchanged.
                                    SubLevelSystem.UpdateCreatureSubLevel( creature , sublv );
                                }
                            }
                        }

                        // Only the first leash component found is used, and its rope is reset
                        // after every player creature has been moved.
                        ECS.EntityComponentIterator itSimpleDoubleLeash = ECS.Current.GetComponentIterator(EntityComponentType.ECT_SimpleDoubleLeash);
                        SimpleDoubleLeash sdl = null;
                        while (itSimpleDoubleLeash.MoveNext())
                        {
                            sdl = itSimpleDoubleLeash.Current as SimpleDoubleLeash;
                            break;
                        }
                        if ((bool)sdl)
                        {
                            sdl.ResetRopeTransform();
                        }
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
            return "MoveToCheckPoint";
        }
        protected override string GetHelper() 
        {
            return "MoveToCheckPoint number.";
        }

        protected override string GetRespInfo() 
        { 
            return "";
        }      
    }
}
