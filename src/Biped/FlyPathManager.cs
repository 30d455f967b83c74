/*
 * Spawns path entities and drives them each tick. LevelInit creates a shared root object once, and
 * DoPathFly instantiates a named path prefab under it, registers it, and gives it a target, an end
 * flag and one entity to carry. Tick takes each FlyPath through its life: in FLY_INIT it starts
 * the path and invokes each carried object's start callback, and every tick it snaps the carried
 * objects to the path. In FLY_END it invokes their end callbacks and empties the carried list.
 * IsCreatureFlying answers by searching the carried entities for a connector that holds the
 * creature.
 */
using DG.Tweening;
using UnityEngine;

namespace Biped
{
    public class FlyPathManager : EntityLogicSystem
    {
        private string[] arrFlyPathName = new string[] { "FlyPath01", "FlyPath02" };
        private string[] arrConnectorName = new string[] { "CarryFlyObj01", "CarryFlyObj02" };
        private const string FLY_PATH_MANAGER = "Prefab/FlyPath/FlyPathMgr";
        private const string FLY_PATH_OBJ = "Prefab/FlyPath/";
        private const string FLY_CONNECTOR = "FlyConnector";

        private GameObject objRoot;

        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_FlyPathSystem;
        }

        public bool IsCreatureFlying(Creature cr)
        {
            // Looks through every path's carried entities for a FlyConnector that holds cr. Paths
            // emptied at FLY_END no longer count.
            ECS.EntityComponentIterator iter = ecs.GetComponentIterator(EntityComponentType.ECT_FlyPathComp);
            while (iter.MoveNext())
            {
                FlyPath comp = (iter.Current as FlyPath);
                for(int i = 0;i < comp.flyObjList.Count;i++)
                {
                    FlyConnector connector = ECS.Current.GetEntityComponent(comp.flyObjList[i], EntityComponentType.ECT_FlyConnector) as FlyConnector;
                    if(connector && connector.attachObjCreature == cr)
                        {
                            return true;
                        }
                }    
            }
            return false;
        }

        public override void LevelDestory(Level level)
        {
        }

        public override void LevelInit(Level level)
        {
            base.LevelInit(level);

            InitRoot();
        }

        public void DoPathFly(Entity en,string strFlyComp,Vector3 targetPostPoint,bool isEnd )
        {
            // The prefab name is appended to the Prefab/FlyPath/ folder. The new path stays in
            // FLY_INIT until the next Tick starts it.
            GameObject prefab = Resources.Load<GameObject>(FLY_PATH_OBJ + strFlyComp);
            Entity entity = EntitySpawnSystem.CreateEntity(prefab, objRoot.transform);
            // Registered under a fresh dynamic ID so that the component iterator in Tick finds it.
            ecs.RegisterEntity(new EntityID(IDGeneratorSystem.NextDynamicID()), entity);
            FlyPath flyPath = entity.GetComponent<FlyPath>();
            flyPath.targetPos = targetPostPoint;
            flyPath.isEnd = isEnd;
            flyPath.strPath = strFlyComp;
            flyPath.flyObjList.Add(en.entityID);
        }

        private void InitRoot()
        {
            // Created only once, and later LevelInit calls reuse the existing root.
            if (objRoot == null)
            {
                objRoot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(FLY_PATH_MANAGER));
            }
        }

        public override void Tick(int tickID)
        {
            ECS.EntityComponentIterator iter = ecs.GetComponentIterator(EntityComponentType.ECT_FlyPathComp);
            while (iter.MoveNext())
            {
                FlyPath comp = iter.Current as FlyPath;
                Entity entity = ecs.GetEntity(comp.entityID);

                if (comp.flyState == FlyObjState.FLY_INIT)
                {
                    // StartPath runs before tracking, so the carried objects snap to the shifted
                    // start on the same tick.
                    comp.StartPath();
                    foreach (EntityID id in comp.flyObjList)
                    {
                        FlyPathObj flyObjComp = (ecs.GetEntityComponent(id, EntityComponentType.ECT_FlyPathObj) as FlyPathObj);

                        if (flyObjComp.pathStartCallBack_ != null)
                        {
                            flyObjComp.pathStartCallBack_.Invoke(comp,flyObjComp);
                        }
                    }
                }

                foreach (EntityID id in comp.flyObjList)
                {
                    FlyPathObj flyObjComp = (ecs.GetEntityComponent(id, EntityComponentType.ECT_FlyPathObj) as FlyPathObj);
                    // Every tick, each carried object is snapped to the path and takes its state,
                    // so it already reads FLY_END before its end callback runs.
                    flyObjComp.TrackPath(comp);
                }

                if (comp.flyState == FlyObjState.FLY_END)
                {
                    foreach (EntityID id in comp.flyObjList)
                    {
                        FlyPathObj flyObjComp = (ecs.GetEntityComponent(id, EntityComponentType.ECT_FlyPathObj) as FlyPathObj);

                        if (flyObjComp.pathEndCallBack_ != null)
                        {
                            flyObjComp.pathEndCallBack_.Invoke(comp,flyObjComp);
                        }
                    }
                    // Emptying the list ends the path's work. Later ticks find nothing to track or
                    // call back, and the path stays in FLY_END.
                    comp.flyObjList.Clear();
                }
            }
        }
    }
}
