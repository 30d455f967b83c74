/*
 * Rebuilds a balloon's visual skin under a Graphics child and binds the skin's bones to the
 * physics bodies so the mesh follows them. The head bone is constrained to Top and bones Bone001
 * to Bone007 to rope segments; each missing piece ends the method early and keeps the bindings
 * already made.
 */
using UnityEngine;


namespace Biped
{
    public class BalloonSkinConstructor : MonoBehaviour
    {
        public GameObject skinPrefab;

        public void Construct()
        {
            if (!skinPrefab)
            {
                return;
            }

            var graphics_parent = transform.Find("Graphics");
            if (graphics_parent)
            {
                // Deletes children from the last index down, so removing one does not shift the
                // ones still to be visited.
                for (int i = graphics_parent.childCount - 1; i >= 0; i--)
                {
                    DestroyImmediate(graphics_parent.GetChild(i).gameObject);
                }
            }
            else
            {
                graphics_parent = new GameObject("Graphics").transform;
            }
            graphics_parent.parent = transform;
            graphics_parent.localPosition = Vector3.zero;
            graphics_parent.localRotation = Quaternion.identity;
            graphics_parent.localScale = Vector3.one;

            var graphics_instance = Instantiate(skinPrefab, graphics_parent).transform;
            graphics_instance.localPosition = Vector3.zero;
            // The skin is turned 180 degrees about y relative to the balloon.
            graphics_instance.localEulerAngles = new Vector3(0, 180, 0);
            graphics_instance.localScale = Vector3.one;

            var root = graphics_instance.Find("ROOT");
            if (!root)
            {
                return;
            }

            var anchorBone00_assemble = root.Find("Bone_head");
            var top = transform.Find("Top");
            if (!anchorBone00_assemble || !top)
            {
                return;
            }
            var anchorBone00 = anchorBone00_assemble.GetComponent<PointConstraint>();
            if (anchorBone00)
            {
                anchorBone00.targetTrans = top;
            }
            var anchorBone00_orient = anchorBone00_assemble.GetComponent<OrientConstraint>();
            if (anchorBone00_orient)
            {
                anchorBone00_orient.targetTrans = top;
            }

            var rope_parent = transform.Find("Rope");
            if (!rope_parent)
            {
                return;
            }

            var segment = rope_parent.Find("Segment Group");
            if (!segment)
            {
                return;
            }

            // Pairs bone i with segment i + 1: i = 1 gives Bone001 and Segment (2), i = 7 gives
            // Bone007 and Segment (8), and Segment (1) gets no bone.
            for (int i = 1; i < 8; i++)
            {
                var anchorBone_assemble = root.Find("Bone00" + i);
                var segment_assemble = segment.Find("Segment (" + (i + 1) + ")");
                if (!anchorBone_assemble || !segment_assemble)
                {
                    return;
                }
                var anchorBone = anchorBone_assemble.GetComponent<PointConstraint>();
                if (anchorBone)
                {
                    anchorBone.targetTrans = segment_assemble;
                }
                var anchorBone_orient = anchorBone_assemble.GetComponent<OrientConstraint>();
                if (anchorBone_orient)
                {
                    anchorBone_orient.targetTrans = segment_assemble;
                }
            }
        }
    }
}
