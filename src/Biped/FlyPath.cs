/*
 * A path entity that carries objects along a DOTween path. It starts in FLY_INIT. StartPath,
 * called by the manager on its first tick, shifts the object so the path meets targetPos, restarts
 * the tween and sets FLY_FLYING, and OnPathComplete sets FLY_END.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class FlyPath : EntityLogicComponent
    {
        public FlyObjState flyState = FlyObjState.FLY_INIT;

        private DOTweenPath dotPath;
        public  List<EntityID> flyObjList = new List<EntityID>();
        public Vector3 targetPos;
        public bool svrOnly;
        public bool isEnd;
        public string strPath;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            dotPath = GetComponent<DOTweenPath>();

            flyState = FlyObjState.FLY_INIT;
        }

        public override EntityComponentType ComponentType => EntityComponentType.ECT_FlyPathComp;

        public override void Tick(int tickID)
        {

        }

        public void OnPathComplete()
        {
            flyState = FlyObjState.FLY_END;
        }

        public void StartPath()
        {
            int count = dotPath.wps.Count;

            Vector3 startPoint = Vector3.zero;
            Vector3 shift = Vector3.zero;
            // With isEnd set, the last waypoint is moved onto targetPos. For example, target
            // (10,0,0) and last waypoint (4,0,0) shift the object by (6,0,0). Without it, the
            // object's own position lands on targetPos.
            if (isEnd)
            {
                startPoint = dotPath.wps[count - 1];
                shift = targetPos - startPoint;
            }
            else
            {
                startPoint = dotPath.gameObject.transform.position;
                shift = targetPos - startPoint;
            }

            transform.position += shift;

            // The tween restarts from its start, including its delay, only after the shift has
            // been applied.
            dotPath.DORestart(true);

            flyState = FlyObjState.FLY_FLYING;
        }
    }
}
