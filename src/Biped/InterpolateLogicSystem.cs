/*
 * Each logic tick, every InterpolateComponent's stored "next" rigidbody position, rotation and
 * lossy scale move into the "current" slots, and fresh values are recorded as "next" for
 * InterpolateBehaviourSystem to blend between at render time. On the component's initTick,
 * GraphicsInit first reparents the graphics under a shared root, so that they stop following the
 * physics hierarchy. It also seeds both slots with identical values.
 */
using UnityEngine;

namespace Biped
{
    public class InterpolateLogicSystem : EntityLogicSystem
    {
        private static GameObject _InterpolateRoot;

        /// <summary>
        /// Created lazily on first access, and recreated if the object has since been destroyed.
        /// </summary>
        public static GameObject InterpolateRoot
        {
            get
            {
                if(_InterpolateRoot==null)
                {
                    _InterpolateRoot = new GameObject("InterpolateRoot");
                }
                return _InterpolateRoot;
            }
        }
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_InterpolateLogicSystem;
        }

        public override void Tick(int tickID)
        {
            var iter = ecs.GetComponentIterator(EntityComponentType.ECT_InterplateComponent);
            while (iter.MoveNext())
            {
                InterpolateComponent interpolateLogic = (InterpolateComponent)iter.Current;
                if(interpolateLogic.initTick==tickID)
                {
                    GraphicsInit(interpolateLogic);
                }
                // 在分身冲刺，瞬移的时候，进行插值处理会显得迟滞，而且分身冲刺，瞬移的剪影会留下来一个，因此分身冲刺时不对剪影进行插值只播放动画
                if ((interpolateLogic.rb.position - interpolateLogic.curPos).sqrMagnitude > 1)
                {
                    // A jump of more than one unit from curPos (squared distance above 1) sets cur
                    // and next to the same point, so the graphic snaps there instead of sliding.
                    // Example: a 3-unit jump gives 9, which is above 1.
                    interpolateLogic.curPos = interpolateLogic.rb.position;
                }
                else
                {
                    interpolateLogic.curPos = interpolateLogic.nextPos;
                }
                    interpolateLogic.nextPos = interpolateLogic.rb.position;

                interpolateLogic.curQuaternion = interpolateLogic.nextQuaternion;
                interpolateLogic.nextQuaternion = interpolateLogic.rb.rotation;

                interpolateLogic.curScale = interpolateLogic.nextScale;
                interpolateLogic.nextScale = interpolateLogic.transform.lossyScale;
            }
        }

        public void GraphicsInit(InterpolateComponent interpolate)
        {
            // Reparenting under the shared root detaches the graphics from the physics object's
            // transform, so only Render moves them.
            interpolate.graphicRoot.parent = InterpolateRoot.transform;
            interpolate.graphicRoot.position = interpolate.rb.position;
            interpolate.graphicRoot.rotation = interpolate.rb.rotation;
            interpolate.graphicRoot.localScale = interpolate.transform.lossyScale;
            foreach(Transform child in interpolate.graphicsTransList)
            {
                child.transform.parent = interpolate.graphicRoot;
            }
            // Equal cur and next values mean the first rendered frames show no motion.
            interpolate.curPos = interpolate.rb.position;
            interpolate.nextPos = interpolate.rb.position;
            interpolate.curQuaternion = interpolate.rb.rotation;
            interpolate.nextQuaternion = interpolate.rb.rotation;
            interpolate.curScale = interpolate.transform.lossyScale;
            interpolate.nextScale = interpolate.transform.lossyScale;
        }
    }
}
