/*
 * Each render frame, every AOI-active InterpolateComponent's graphicRoot is placed between the
 * previous and latest physics transforms stored by InterpolateLogicSystem, blended by mix (0 gives
 * the older values, 1 gives the newer ones).
 */
using UnityEngine;

namespace Biped
{
    public class InterpolateBehaviourSystem : EntityBehaviourSystem
    {
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_InterpolateBehaviourSystem;
        }

        public override void LevelInit(Level level)
        {
        }

        public override void Render(float deltaTime, float mix)
        {
            var iter = ecs.GetComponentIterator(EntityComponentType.ECT_InterplateComponent);
            while (iter.MoveNext())
            {
                InterpolateComponent interpolateLogic = (InterpolateComponent)iter.Current;
                // Inactive components keep whatever transform they last had.
                if(interpolateLogic.aoiActive)
                {
                    interpolateLogic.graphicRoot.transform.position = Vector3.Lerp(interpolateLogic.curPos, interpolateLogic.nextPos, mix);
                    interpolateLogic.graphicRoot.transform.rotation = Quaternion.Slerp(interpolateLogic.curQuaternion, interpolateLogic.nextQuaternion, mix);
                    interpolateLogic.graphicRoot.transform.localScale = Vector3.Lerp(interpolateLogic.curScale, interpolateLogic.nextScale, mix);
                }
            }
        }
    }
}
