/*
 * Follow camera driven each frame through a fixed pipeline. It computes a smoothed look-at center
 * from the tracked creatures, a pitched view direction, and a distance that grows with how spread
 * out the targets are. From these it derives a camera position and rotation, applies optional
 * shake, and finally eases the real transform. Most stages keep a target value and a runtime value
 * that moves toward it by a per-frame fraction, and later stages read what earlier stages wrote
 * that frame, so the call order in Update matters. Setter methods let other scripts change
 * forward, pitch, offset and distance at runtime.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class MainCamera : BaseCamera
    {
        public float camDist = 5f;
        /// <summary>
        /// Cap on the offset from the focused creature to the other one when placing the center;
        /// beyond it the center stops moving away.
        /// </summary>
        public float camSampleBias = 8.0f;                       //采样点
        /// <summary>
        /// These fractions are applied once per Update with no time scaling, so smoothing speed
        /// follows frame rate.
        /// </summary>
        [NonSerialized] public float camCenterLerp = 0.32f;      //相机中心跟随速度
        [NonSerialized] public float camDistLerp = 0.08f;        //相机距离跟随速度
        [NonSerialized] public float camDirLerp = 0.04f;         //相机方向跟随速度
        [NonSerialized] public Vector3 camTargetCenter = Vector3.zero;      //追踪相机中心点
        [NonSerialized] public Vector3 camRuntimeCenter = Vector3.zero;     //跟踪相机中心点
        [NonSerialized] public Vector3 camTargetDir = Vector3.forward;      //目标相机方向
        [NonSerialized] public Vector3 camRuntimeDir = Vector3.forward;     //跟踪相机方向
        [NonSerialized] public float camTargetDist = 12f;        //追踪相机距离
        [NonSerialized] public float camRuntimeDist = 12f;       //跟踪相机距离

        public Vector3 camOffset = new Vector3(0.0f, 1.0f, 0.0f);               //相机偏移
        public float camAngle = 30f;                                            //竖直视角
        public Vector3 camForward = Vector3.forward;

        [NonSerialized] public float camPosLerp = 0.32f;               //相机位置插值速度
        [NonSerialized] public float camRotLerp = 0.02f;               //相机旋转插值速度

        [NonSerialized] public float shakeIntensity = 0.2f;

        /// <summary>
        /// Parallel to the base creatureList: index i holds the core ragdoll part transform of the
        /// i-th added creature.
        /// </summary>
        [NonSerialized] public List<Transform> creatureTransList;
        [NonSerialized] public List<float> creatureFocusWeightList;
        /// <summary>
        /// Index into creatureTransList of the creature the center is anchored on.
        /// </summary>
        [NonSerialized] public int creatureFocusIndex = 0;

        /// <summary>
        /// Smoothed target pose. TransformUpdate eases the real transform toward it, adding a
        /// second layer of smoothing.
        /// </summary>
        [NonSerialized] private Vector3 camPos = Vector3.zero;          //相机位置
        [NonSerialized] private Quaternion camRot = Quaternion.identity;        //相机朝向

        /// <summary>
        /// Frames of shake left; each Update with a positive value spends one.
        /// </summary>
        [NonSerialized]
        public int shakeFrame = 0;

        public override void Awake()
        {
            base.Awake();

            creatureTransList = new List<Transform>();
            creatureFocusWeightList = new List<float>();
        }

        // Use this for initialization
        void Start()
        {
            camPos = transform.position;
            camRot = transform.rotation;

            camTargetDir = Vector3.forward;
            camRuntimeDir = Vector3.forward;
            camTargetDist = camDist;
            camRuntimeDist = camDist;
            
        }

        //用户可以随时添加camera target
        public override void AddCreature(Creature c)
        {
            base.AddCreature(c);

            creatureTransList.Add(c.ragdoll.corePart.transform);
            // Keeps the transform and weight lists aligned with the base list, one entry per added
            // creature.
            creatureFocusWeightList.Add(0f);
        }
        
        // Update is called once per frame
        void Update()
        {
            // With no targets nothing updates and the transform stays put. Center runs before
            // distance because DistanceUpdate reads camTargetCenter, and shake runs after
            // positioning so its jitter lands in this frame's camPos.
            if (creatureList.Count <= 0) return;
            FocusUpdate();
            CenterUpdate();
            DirectionUpdate();
            DistanceUpdate();
            PositionAndRotationUpdate();
            ShakeUpdate();
            TransformUpdate();
            DeathUpdate();
        }

        void FocusUpdate()
        {

        }

        void CenterUpdate()
        {
            //CENTER
            var targetCenter = Vector3.zero;
            // The center is shifted only when there are exactly two targets; otherwise it sits on
            // the focused creature. Example: other creature 10 units away with camSampleBias 8:
            // the offset is clamped to 8, putting the center 4 units from the focus toward it.
            if (creatureTransList.Count == 2)
                targetCenter = creatureTransList[1 - creatureFocusIndex].position - creatureTransList[creatureFocusIndex].position;
            var diffCenter = Vector3.ClampMagnitude(targetCenter, camSampleBias);
            camTargetCenter = creatureTransList[creatureFocusIndex].position + 0.5f * diffCenter;
            camRuntimeCenter = Vector3.Lerp(camRuntimeCenter, camTargetCenter, camCenterLerp);
        }

        void DirectionUpdate()
        {
            //DIRECTION
            var f = camForward.normalized;
            var u = Vector3.up;
            var r = Vector3.Cross(u, f);
            float theta = camAngle * Mathf.Deg2Rad;
            // Tilts the forward axis down by camAngle: at 30 degrees the view is about 0.866
            // forward and 0.5 down.
            var targetDir = (Mathf.Cos(theta) * f + Mathf.Sin(theta) * -u).normalized;
            camTargetDir = targetDir;
            camRuntimeDir = Vector3.Lerp(camRuntimeDir, camTargetDir, camDirLerp).normalized;
        }

        void DistanceUpdate()
        {
            //DISTANCE
            var f = camForward.normalized;
            var u = Vector3.up;
            var r = Vector3.Cross(u, f);
            // Extents are measured along the forward, up and right axes and start from the center
            // itself.
            float minX = Vector3.Dot(camTargetCenter, f);
            float maxX = Vector3.Dot(camTargetCenter, f);
            float minY = Vector3.Dot(camTargetCenter, u);
            float maxY = Vector3.Dot(camTargetCenter, u);
            float minZ = Vector3.Dot(camTargetCenter, r);
            float maxZ = Vector3.Dot(camTargetCenter, r);
            for (int i = 0; i < creatureList.Count; i++)
            {
                // Non-focus entries use the focus position mirrored through the center, which with
                // two targets is the clamped point toward the other creature.
                var creaturePos = i == creatureFocusIndex ? creatureTransList[creatureFocusIndex].position : 2 * camTargetCenter - creatureTransList[creatureFocusIndex].position;
                float xPos = Vector3.Dot(creaturePos, f);
                float yPos = Vector3.Dot(creaturePos, u);
                float zPos = Vector3.Dot(creaturePos, r);
                minX = Mathf.Min(minX, xPos);
                maxX = Mathf.Max(maxX, xPos);
                minY = Mathf.Min(minY, yPos);
                maxY = Mathf.Max(maxY, yPos);
                minZ = Mathf.Min(minZ, zPos);
                maxZ = Mathf.Max(maxZ, zPos);
            }
            // Components are reordered so x holds the right-axis extent and z the forward extent.
            var camMinimumSphereCenter = new Vector3(minZ, minY, minX);
            var camMinimumSphereAABB = new Vector3(maxZ, maxY, maxX) - camMinimumSphereCenter;

            // Forward spread is weighted most, then vertical. Example: camDist 5 and two creatures
            // 8 apart sideways give an extent of 8, so the target distance is 5 + 0.6 * 8 = 9.8.
            camTargetDist = camDist + Mathf.Max(camMinimumSphereAABB.x, camMinimumSphereAABB.y * 1.2f, camMinimumSphereAABB.z * 1.5f) * 0.6f;
            camRuntimeDist = Mathf.Lerp(camRuntimeDist, camTargetDist, camDistLerp);
        }

        void PositionAndRotationUpdate()
        {
            //POSITION
            var cameraForward = camForward.normalized;
            var cameraRight = Vector3.Cross(Vector3.up, cameraForward);
            Vector3 vForwardOffset = camRuntimeDir * camRuntimeDist;
            Vector3 vUpOffset = Vector3.up * camOffset.y;
            Vector3 vRightOffset = cameraRight * camOffset.x;
            // Holds the remaining offset from camPos to the desired position, not a position.
            var targetCamPos = camRuntimeCenter - vForwardOffset + vUpOffset + vRightOffset - camPos;

            Vector3 vUpPos = Vector3.Dot(targetCamPos, Vector3.up) * Vector3.up;
            // Closes 8% of the vertical gap and 12% of the horizontal gap each frame, so height
            // lags behind ground movement.
            camPos += 0.08f * vUpPos + 0.12f * (targetCamPos - vUpPos);

            //ROTATION
            camRot = Quaternion.LookRotation(camRuntimeDir, Vector3.Cross(camRuntimeDir, cameraRight).normalized);
        }

        void ShakeUpdate()
        {
            if (shakeFrame > 0)
            {
                shakeFrame--;
                // The jitter is added to camPos itself and is pulled back by the positioning step
                // on later frames.
                camPos += UnityEngine.Random.insideUnitSphere * shakeIntensity;
            }
        }

        void TransformUpdate()
        {
            //BASE TRANSFORM
            transform.position = Vector3.Lerp(transform.position, camPos, camPosLerp);
            transform.rotation = Quaternion.Slerp(transform.rotation, camRot, camRotLerp);
        }

        void DeathUpdate()
        {
            for (int i = 0; i < creatureTransList.Count; i++)
            {

            }
        }

        /// <summary>
        /// Shake lasts targetShakeFrame Update calls at the given radius.
        /// </summary>
        public void Shake(int targetShakeFrame, float targetShakeIntensity)
        {
            shakeFrame = targetShakeFrame;
            shakeIntensity = targetShakeIntensity;
        }

        public void SetCameraForward(Vector3 targetCameraForward)
        {
            camForward = targetCameraForward.normalized;
        }

        public void SetPitchAngle(float targetPitchAngle)
        {
            camAngle = targetPitchAngle;
        }

        public void SetCameraOffset(Vector3 targetCameraOffset)
        {
            camOffset = targetCameraOffset;
        }

        public void SetCameraDistance(float targetDistance)
        {
            camDist = targetDistance;
        }
    }
}
