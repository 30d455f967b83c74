using UnityEngine;

namespace Cinemachine
{
    [DocumentationSortingAttribute(5.5f, DocumentationSortingAttribute.Level.UserRef)]
    [ExecuteInEditMode]
    [AddComponentMenu("")] // Don't display in add component menu
    [RequireComponent(typeof(CinemachinePipeline))]
    [SaveDuringPlay]
    public class CinemachineGroupFramingTransposer : CinemachineFramingTransposer
    {
        /// <summary>A valid FollowTarget is required</summary>
        public override bool IsValid { get { return enabled && FollowTarget != null; } }
        private const float kMinimumCameraDistance = 0.01f;
        /// <summary>Get the Cinemachine Pipeline stage that this component implements.
        /// Always returns the Body stage</summary>
        public override CinemachineCore.Stage Stage { get { return CinemachineCore.Stage.Body; } }
        /// <summary>
        /// Fractions of screen height the group should fill. If min exceeds max, the min branch is
        /// checked last and wins.
        /// </summary>
        public float minGroupFramingSize = 0.5f;
        public float maxGroupFramingSize = 0.8f;
        private SequenceBuffer<Vector3[]> poolv3 = new SequenceBuffer<Vector3[]>(12);
        /// <summary>Applies the composer rules and positions the camera accordingly</summary>
        /// <param name="curState">The current camera state</param>
        /// <param name="deltaTime">Used for calculating damping.  If less than
        /// zero, then the predictor and previous camera position are reset</param>
        public override void MutateCameraState(ref CameraState curState, float deltaTime)
        {
            // Reset runs before the validity checks, so a negative deltaTime clears the predictor
            // and re-derives the previous position even when the method then returns early.
            if (deltaTime < 0)
            {
                m_Predictor.Reset();
                m_PreviousCameraPosition = curState.RawPosition
                    + curState.RawOrientation * Vector3.back * m_CameraDistance;
            }

            if (!IsValid)
                return;
            if (TargetGroup == null || TargetGroup.TargetCount == 0)
                return;

            // Compute the editor frustum, and also the bounding boxes of the targets
            Matrix4x4 observer = VcamState.GetViewMatrix();
            Matrix4x4 frustumMatrix = VcamState.GetProjectMatrix();
            Rect r = TargetGroup.GetScreenRect(frustumMatrix * observer);
            // With one target, maxDimOnScreen becomes exactly minGroupFramingSize. Neither
            // distance branch fires, so the distance comes only from clamping frustumHeight.
            if (TargetGroup.TargetCount == 1)
            {
                // Pad single targets to avoid disturbing solo shots with group composition
                // Useful for spotlights going from solo to group
                r.width = minGroupFramingSize;
                r.height = minGroupFramingSize;
            }

            var bounds = TargetGroup.GetViewBounds(observer);
            // The view looks down negative z, so the nearest face of the bounds has the largest z;
            // negating it gives its distance from the camera.
            float frustumHeight = -bounds.max.z;

            // Predict where the group's centroid will be
            Vector3 newWorldSpaceGroupPos = new Vector3(bounds.center.x, bounds.center.y, bounds.max.z);
            Vector3 groupPosInCameraSpace = observer.inverse.MultiplyPoint(newWorldSpaceGroupPos);
            TrackedPoint = (m_LookaheadTime > 0)
                ? m_Predictor.PredictPosition(m_LookaheadTime) : groupPosInCameraSpace;

            float maxDimOnScreen = r.height;
            float maxDimInWorld = bounds.extents.y * 2;
            // Width is divided by aspect to compare like with height. For example, a width of 4 at
            // aspect 2 counts as a height of 2.
            if (maxDimOnScreen < r.width)  // being width dominant is a corner case
            {
                maxDimOnScreen = r.width;
                maxDimInWorld = (bounds.extents.x * 2) / VcamState.Lens.Aspect;
            }

            // Determine distance
            bool distanceIsSet = false;
            float desiredFOVSize = 1;
            // Inside [min, max] the distance is left alone; only a group that is too large or too
            // small forces a new one.
            if (maxDimOnScreen > maxGroupFramingSize)
            {
                desiredFOVSize = maxGroupFramingSize;
                distanceIsSet = true;
            }
            if (maxDimOnScreen < minGroupFramingSize)
            {
                desiredFOVSize = minGroupFramingSize;
                distanceIsSet = true;
            }

            float desiredCameraDist = 0;
            if (distanceIsSet)
            {
                //  We want to know at what distance the group of objects will appear at the desired FOV size
                // using basic trigonometry: opposite / adjacent = tangent
                float defaultVerticalFOVInRadians = curState.Lens.FieldOfView * Mathf.Deg2Rad;
                float FOVrads = defaultVerticalFOVInRadians / 2;
                // Distance is taken to the nearest face, hence the subtraction. For example,
                // height 4 at size 0.8 needs 5 units of view; with a 90° FOV, tan 45° = 1 gives
                // 2.5.
                desiredCameraDist = (maxDimInWorld / desiredFOVSize / (2 * Mathf.Tan(FOVrads)) - frustumHeight);
            }
            // The clamp applies to the total distance from the camera; the next line converts back
            // to the offset beyond the nearest face.
            float finalDist = Mathf.Clamp(desiredCameraDist + frustumHeight,
                m_MinimumDistance, m_MaximumDistance);
            desiredCameraDist = finalDist - frustumHeight;

            Vector3 prevScreenPos = Vector3.zero;

            // Half the view height in world units at finalDist; orthographic lenses use
            // OrthographicSize directly.
            float boundingBoxZTarget = curState.Lens.Orthographic
                ? curState.Lens.OrthographicSize
                : Mathf.Tan(0.5f * curState.Lens.FieldOfView * Mathf.Deg2Rad) * finalDist;

            Rect rectInOrthoUnits = ScreenToOrtho(SoftGuideRect, boundingBoxZTarget, curState.Lens.Aspect);

            prevScreenPos.z = desiredCameraDist;
            prevScreenPos += OrthoOffsetToScreenBounds(newWorldSpaceGroupPos, rectInOrthoUnits);

            // Now all the targets have to lie within the bounding box defined by maxGroupFramingSize
            Rect boundingBox = new Rect(0.5f - maxGroupFramingSize / 2, 0.5f - maxGroupFramingSize / 2, maxGroupFramingSize, maxGroupFramingSize);
            Rect rectInOrthoTargetUnits = ScreenToOrtho(boundingBox, boundingBoxZTarget, curState.Lens.Aspect);
            var curved = poolv3.Next();
            // When Next returns null, every pool slot gets a four-point array once, and Next is
            // asked again.
            if (curved == null)
            {
                for (var i = 0; i < poolv3.m_entries.Length; i++) poolv3.m_entries[i] = new Vector3[4];
                curved = poolv3.Next();
            }
            // These are the four corners of the near face. Each corner's overshoot past the box is
            // summed into diff.
            curved[0] = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
            curved[1] = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z);
            curved[2] = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);
            curved[3] = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);
            Vector3 diff = Vector3.zero;
            for (int i = 0; i < curved.Length; i++)
                diff += OrthoOffsetToScreenBounds(curved[i], rectInOrthoTargetUnits);

            prevScreenPos += diff;

            prevScreenPos = Utility.Damper.Damp(prevScreenPos,
                new Vector3(m_XDamping, m_YDamping, m_ZDamping), deltaTime);

            // prevScreenPos is in camera space, so the inverse view matrix maps it back to world
            // space.
            curState.RawPosition = VcamState.GetViewMatrix().inverse.MultiplyPoint(prevScreenPos);
            m_PreviousCameraPosition = curState.RawPosition;
        }
    }
}
