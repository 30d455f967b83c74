/*
 * Each tick, copies every registered player's position into the register's shared position list
 * and passes that list to the dynamic area-of-interest manager. On the first tick at or after
 * AOIStart, it also begins the dynamic and section managers once and refreshes the sections for
 * the active sub-levels. LevelInit must run before Tick, because it fetches the global components
 * that Tick uses.
 */
using UnityEngine;

namespace Biped
{
public class AOISystem : EntityLogicSystem
{
    /// <summary>
    /// Tick number from which the one-time area-of-interest start may run.
    /// </summary>
    public static int AOIStart = 4;

    private CreatureRegister register;

    private GlobalAOISectionMgr sectionAOIMgr;
    private GlobalSubLevel gsubLv;
    private GlobalDynamicAOI dynamicAoi;

    private bool aoiInit;

    public override EntitySystemType GetEntitySystemType()
    {
        return EntitySystemType.EST_AOISystem;
    }

    public override void LevelInit(Level level)
    {
        register = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
        sectionAOIMgr = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_SectionAOIMgr) as GlobalAOISectionMgr;
        gsubLv = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_SubLevel) as GlobalSubLevel;
        dynamicAoi = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_DynamicAOIMgr) as GlobalDynamicAOI;
    }

    public override void Tick(int tickID)
    {
        base.Tick(tickID);
        // The list is cleared first so that it holds exactly one entry per player, in the same
        // order as register.players.
        register.playerPos.Clear();
        for (int i = 0; i < register.players.Count; i++)
            register.playerPos.Add(register.players[i].GetPos());

        if (tickID >= AOIStart && !aoiInit)
        {
            dynamicAoi.Begin();
            sectionAOIMgr.Begin();
            // When no sub-level is active yet, sub-levels 0, 1 and 2 are activated by default.
            if (gsubLv.activeSubLv.Count == 0)
            {
                gsubLv.activeSubLv.Add(0);
                gsubLv.activeSubLv.Add(1);
                gsubLv.activeSubLv.Add(2);
            }
            sectionAOIMgr.AOIRefresh(gsubLv.activeSubLv);
            aoiInit = true;
        }
        dynamicAoi.AOIRefresh(register.playerPos);
    }

    public static bool IsNearBy(Vector3 pos, float range)
    {
        // Squared distances are compared, so no square root is needed. For example, range 3 gives
        // a limit of 9, and a nearest squared distance of exactly 9 still counts as nearby.
        return !(CreatureRegister.NearestSqrDistance(pos) > range * range);
    }
}
}
