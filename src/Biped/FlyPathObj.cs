/*
 * Marks an entity carried by a FlyPath. The manager calls TrackPath each tick to copy the path's
 * pose and state, and invokes the start and end callbacks that other code assigns.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public class FlyPathObj : EntityLogicComponent
    {
        public FlyObjState state = FlyObjState.FLY_INIT;
        public EntityID pathID;
        public bool isLeave;

        public UnityAction<FlyPath,FlyPathObj> pathStartCallBack_;
        public UnityAction<FlyPath,FlyPathObj> pathEndCallBack_;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_FlyPathObj;

        public override void Tick(int tickID)
        {
        }

        public void TrackPath(FlyPath path)
        {
            // A Lerp factor of 1 returns the target, so the object copies the path's pose exactly
            // rather than easing toward it.
            transform.position = Vector3.Lerp(transform.position, path.transform.position, 1);
            transform.rotation = Quaternion.Lerp(transform.rotation, path.transform.rotation, 1);

            state = path.flyState;
        }
    }
}
