using System;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Camera that keeps every creature in the level in view. Start snapshots the pose and seeds
    /// both distances from camDist. Each Update eases the runtime heading toward the target
    /// heading. It then takes the centroid and extents of all creature core rigidbody positions
    /// along the camera axes and derives a viewing distance from them. Finally it steps the camera
    /// toward a point behind and above the centroid, smoothing vertical and horizontal motion
    /// separately, and looks at the centroid.
    /// </summary>
    public class FullViewCamera : BaseCamera
    {
        public float camDist = 5f;
        public float camOffsetY = 2f;
        public float pitchAngle = 10f;

        Vector3 camPos = Vector3.zero;
        Quaternion camRot = Quaternion.identity;

        public AnimationCurve camAngleCurve = new AnimationCurve();


        [NonSerialized]
        public Vector3 camTargetDirF = Vector3.forward;
        [NonSerialized]
        public Vector3 camRuntimeDirF = Vector3.forward;

        [NonSerialized]
        public float camTargetDist = 12;
        [NonSerialized]
        public float camRuntimeDist = 12;

        // Use this for initialization
        void Start()
        {
            camPos = transform.position;
            camRot = transform.rotation;
            camTargetDirF = Vector3.forward;
            camRuntimeDirF = Vector3.forward;

            camTargetDist = camDist;
            camRuntimeDist = camDist;
        }

        public override void AddCreature(Creature creature)
        {
            base.AddCreature(creature);
        }

        bool IsValid
        {
            get
            {
                // Requires at least one creature, which also keeps the division by the creature
                // count below from dividing by zero.
                return level != null && level.creatures.Count > 0;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (!IsValid)
            {
                return;
            }

            float camLerpAngle = Vector3.Angle(camTargetDirF, camRuntimeDirF);

            // The angle gap over 90°, clamped to 0..1, goes through the curve and is scaled to
            // 0.032 radians per frame, since RotateTowards takes radians. For example, a curve
            // value of 1 turns about 1.83° per frame, whatever the frame rate.
            camRuntimeDirF = Vector3.RotateTowards(camRuntimeDirF, camTargetDirF, camAngleCurve.Evaluate(Mathf.Clamp01(camLerpAngle / 90.0f)) * 32.0f * 0.001f, 0.01f).normalized;

            var camF = camRuntimeDirF;
            var camU = Vector3.up;
            var camR = Vector3.Cross(camU, camF);

            // final target pos
            var realCamDir = (Mathf.Cos(pitchAngle * Mathf.Deg2Rad) * camF - Mathf.Sin(pitchAngle * Mathf.Deg2Rad) * Vector3.up).normalized;

            var FullViewCenter = Vector3.zero;
            var boundMinX = float.MaxValue;
            var boundMaxX = float.MinValue;
            var boundMinY = float.MaxValue;
            var boundMaxY = float.MinValue;
            var boundMinZ = float.MaxValue;
            var boundMaxZ = float.MinValue;

            for (int ii = 0; ii < level.creatures.Count; ii++)
            {
                var pos = level.creatures[ii].ragdoll.corePart.rigidbody.position;
                FullViewCenter += pos;

                var px = Vector3.Dot(pos, camF);
                var py = Vector3.Dot(pos, camU);
                var pz = Vector3.Dot(pos, camR);
                boundMinX = Mathf.Min(boundMinX, px);
                boundMaxX = Mathf.Max(boundMaxX, px);
                boundMinY = Mathf.Min(boundMinY, py);
                boundMaxY = Mathf.Max(boundMaxY, py);
                boundMinZ = Mathf.Min(boundMinZ, pz);
                boundMaxZ = Mathf.Max(boundMaxZ, pz);
            }

            FullViewCenter /= level.creatures.Count;

            // Projections are stored as (right, up, forward). extent.x is therefore width,
            // extent.y is height and extent.z is depth.
            Vector3 min = new Vector3(boundMinZ, boundMinY, boundMinX);
            var extent = new Vector3(boundMaxZ, boundMaxY, boundMaxX) - min;


            // For example, with camDist 5, width 10, height 2 and depth 4: max(10, 2.4, 6) = 10,
            // giving 5 + 10 × 0.6 = 11.
            camTargetDist = camDist + Mathf.Max(extent.x, extent.y * 1.2f, extent.z * 1.5f) * 0.6f;

            // Closes 2% of the distance gap per frame.
            camRuntimeDist = Mathf.Lerp(camRuntimeDist, camTargetDist, 0.02f);

            var to = FullViewCenter - realCamDir * camRuntimeDist + Vector3.up * camOffsetY - camPos;

            var toUp = Vector3.Dot(to, Vector3.up) * Vector3.up;

            // The vertical part of the offset closes at 8% per frame and the horizontal part at
            // 12%.
            camPos += toUp * 0.08f + (to - toUp) * 0.12f;

            transform.position = camPos;
            transform.rotation = camRot;
            transform.LookAt(FullViewCenter);
        }

        public override CameraMode SupportMode
        {
            get
            {
                return CameraMode.CM_ALL;
            }
        }
    }
}
