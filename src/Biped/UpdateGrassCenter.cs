/*
 * Each frame, feeds the grass and bend systems with positions from the current level. The bend
 * center sits 5 units above the bounds center of all local creatures' core parts, and the grass
 * center is 5 units in front of the first configured camera.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Biped
{
    public class UpdateGrassCenter : MonoBehaviour
    {
        [ReadOnly]
        public GrassSystem system;

        void Start()
        {
            system = GrassSystem.Instance;
        }

        void Update()
        {
            if (system == null || Level.CurLevel == null)
            {
                return;
            }

            {
                // x holds the lower foot height of creature 0, while y is overwritten on each pass
                // and ends with the lower foot height of the last creature.
                Vector2 minHeight = Vector2.zero;

                Bounds cpBounds = new Bounds();
                for (int i = 0; i < Level.CurLevel.localCreatures.Count; i++)
                {
                    var creature = Level.CurLevel.localCreatures[i];
                    var pos = creature.ragdoll.corePart.transform.position;

                    if (i == 0)
                    {
                        cpBounds.center = pos;
                        cpBounds.extents = Vector3.zero;
                        minHeight.x = Mathf.Min(creature.ragdoll.leftLimb.footPart.transform.position.y,
                            creature.ragdoll.rightLimb.footPart.transform.position.y);
                    }
                    minHeight.y = Mathf.Min(creature.ragdoll.leftLimb.footPart.transform.position.y,
                        creature.ragdoll.rightLimb.footPart.transform.position.y);
                    cpBounds.Encapsulate(pos);
                }

                if (BendInfoSystem.Instance != null)
                {
                    BendInfoSystem.Instance.SetCenter(cpBounds.center + Vector3.up * 5.0f);
                }

                // This stays a default Bounds centered at zero when no camera is configured, so
                // the grass center then falls back to the origin.
                var camBounds = new Bounds();

                var ccfg = Level.CurLevel.ecs.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
                if (ccfg && ccfg.cameras.Count > 0)
                {
                    camBounds.center = ccfg.cameras[0].transform.position + ccfg.cameras[0].transform.forward * 5.0f;
                    camBounds.extents = Vector3.zero;
                }

                system.SetCenter(camBounds.center);
                system.SetHeight(minHeight);

                // The camera bounds have zero extents, so the visible range comes out equal to
                // m_GrassRange.
                system.visibleRange = camBounds.extents.magnitude + system.m_GrassRange;
            }
        }
    }

}
