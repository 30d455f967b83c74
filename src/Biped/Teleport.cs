/*
 * Moves creatures standing in this object's CheckPointArea to a target CheckPointArea. Init caches
 * the local area, and Tick calls DoTeleport on every tick when auto is set; DoTeleport can also be
 * called directly. Players and NPCs are handled separately, and each group moves only when its
 * count reaches triggerCreatureCount. Afterwards the first SimpleDoubleLeash found has its rope
 * transform reset.
 */
using System.Linq;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(CheckPointArea))]
    public class Teleport : EntityLogicComponent
    {
        /* public:owerprop */
        public CheckPointArea    curArea;

        /* public:varsetting */
        public CheckPointArea targetArea;

        /* public:varsetting */
        public bool              auto;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            curArea = GetComponent<CheckPointArea>();
        }

        /* public:enum:logicsystemtype */
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_Teleport; }
        }

        /* public:enum:tick */
        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            // With auto set this runs every tick, so creatures are moved as soon as the threshold
            // is met.
            if (auto)
            {
                DoTeleport();
            }
        }

        public void DoTeleport()
        {
            // With the default triggerCreatureCount of 2, fewer than two players in the access
            // list means none of them move.
            if (curArea.accessPlayerList.Count >= curArea.triggerCreatureCount)
            {
                for (int i = 0; i < curArea.accessPlayerList.Count; i++)
                {
                    // Girls land at the target position plus girlOffset and all others at the
                    // target position plus boyOffset; each creature keeps its current core
                    // rotation.
                    var targetPos
                        = curArea.accessPlayerList[i].playerGender
                          == PlayerGender.PG_Girl
                              ? targetArea.transform.position
                               + targetArea.girlOffset
                              : targetArea.transform.position
                                + targetArea.boyOffset;
                    curArea.accessPlayerList[i].BeforeQuickMove(targetPos);
                    curArea.accessPlayerList[i].Teleport2Postion(
                        targetPos,
                        curArea.accessPlayerList[i]
                               .core.coreRig.rotation);

                    // A target subLv of 0 or less leaves the creature's sub-level unchanged.
                    if (targetArea.subLv > 0)
                    {
                        SubLevelSystem.UpdateCreatureSubLevel(curArea.accessPlayerList[i], targetArea.subLv);
                    }
                }
            }

            // NPCs use the same threshold, counted separately from players.
            if (curArea.accessNPCList.Count >= curArea.triggerCreatureCount)
            {
                for (int i = 0; i < curArea.accessNPCList.Count; i++)
                {
                    // An NPC moves only if the target lists it in npcList and has an offset at the
                    // NPC's index in the source access list; all other NPCs stay where they are.
                    if (targetArea.npcList.Contains(curArea.accessNPCList[i])
                        && i < targetArea.npcOffsetList.Count)
                    {
                        var targetPos
                            = targetArea.transform.position
                              + targetArea.npcOffsetList[i];
                        curArea.accessNPCList[i].Teleport2Postion(
                            targetPos,
                            curArea.accessNPCList[i]
                                   .core.coreRig.rotation);
                    }
                }
            }

            // Only the first leash component the iterator yields is used, and it is reset even
            // when nobody moved.
            var eIter = ECS.Current.GetComponentIterator(EntityComponentType
                                                       .ECT_SimpleDoubleLeash);
            SimpleDoubleLeash s = null;

            while (eIter.MoveNext())
            {
                s = eIter.Current as SimpleDoubleLeash;
                break;
            }

            // Unity's bool test skips the reset when no leash was found.
            if (s)
            {
                s.ResetRopeTransform();
            }
        }
    }
}
