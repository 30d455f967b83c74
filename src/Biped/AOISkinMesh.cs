/*
 * Swaps a skinned mesh for a cheap static copy while it is outside the area of interest. On its
 * first AOI update it builds a sibling object that carries a MeshRenderer and MeshFilter. That
 * object shows the same mesh and materials, and it follows the root bone through point and orient
 * constraints that this component's Update drives. Each later update shows exactly one of the two
 * renderers.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(SkinnedMeshRenderer))]
    public class AOISkinMesh : AOIBehaviour
    {

        MeshRenderer simpleMesh;
        SkinnedMeshRenderer skinedMesh;
        PointConstraint pc;
        OrientConstraint oc;

        public override void DoAOIUpdate(bool flag)
        {
            base.DoAOIUpdate(flag);

            if (skinedMesh == null)
            {
                skinedMesh = GetComponent<SkinnedMeshRenderer>();
            }

            // Runs once, on the first DoAOIUpdate call whatever the flag is. The copy gets this
            // object's parent and local pose, so it starts exactly where the skinned mesh is.
            if (simpleMesh == null && skinedMesh != null)
            {
                GameObject so = new GameObject("Simple-Mesh");
                so.layer = skinedMesh.gameObject.layer;
                so.transform.parent = transform.parent;
                so.transform.localPosition = transform.localPosition;
                so.transform.localRotation = transform.localRotation;
                so.transform.localScale = transform.localScale;

                // With no root bone there are no constraints, so the copy stays at the local pose
                // it was given here.
                if (skinedMesh.rootBone != null)
                {
                    pc = so.AddComponent<PointConstraint>();
                    pc.targetTrans = skinedMesh.rootBone;
                    pc.CalulateConstraint();

                    oc = so.AddComponent<OrientConstraint>();
                    oc.targetTrans = skinedMesh.rootBone;
                    oc.CalulateConstraint();
                }

                simpleMesh = so.AddComponent<MeshRenderer>();

                simpleMesh.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                simpleMesh.materials = skinedMesh.materials;
                // A SkinnedMeshRenderer's sharedMesh holds the unskinned mesh, so the static copy
                // shows that shape and not the current animated pose.
                so.gameObject.AddComponent<MeshFilter>().mesh = skinedMesh.sharedMesh;
            }

            if (pc && oc)
            {
                pc.aoiActive = flag;
                oc.aoiActive = flag;
            }
            // The two renderers are exclusive: a flag of true shows the skinned mesh, and false
            // shows the static copy.
            if (skinedMesh)
            {
                skinedMesh.enabled = flag;
            }
            if (simpleMesh)
            {
                simpleMesh.enabled = !flag;
            }

        }

        /// <summary>
        /// UpdateAOI sets enabled to the flag, so this only runs while the flag is true.
        /// </summary>
        public void Update()
        {
            if (pc && oc)
            {
                pc.DoConstraint();
                oc.DoConstraint();
            }
        }
    }
}
