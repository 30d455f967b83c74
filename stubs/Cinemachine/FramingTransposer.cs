// Stand-in for Cinemachine (Unity), namespace Cinemachine: CinemachineFramingTransposer, the Body stage that
// the game's group framer derives from, with the settings and helpers it reads; and the position predictor.
// On its own it keeps the camera m_CameraDistance behind the follow target along the camera's forward and
// feeds the target's position to the predictor.
using UnityEngine;

namespace Cinemachine
{
    public class PositionPredictor
    {
        private Vector3 position;
        private Vector3 velocity;
        private bool hasPosition;

        public void Reset()
        {
            hasPosition = false;
            velocity = Vector3.zero;
        }

        public void AddPosition(Vector3 pos, float deltaTime)
        {
            if (hasPosition && deltaTime > 0f)
            {
                velocity = (pos - position) / deltaTime;
            }
            position = pos;
            hasPosition = true;
        }

        public Vector3 PredictPosition(float lookaheadTime)
        {
            return position + velocity * lookaheadTime;
        }
    }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_LookaheadTime;
        public float m_XDamping = 1f;
        public float m_YDamping = 1f;
        public float m_ZDamping = 1f;
        public float m_CameraDistance = 10f;
        public float m_MinimumDistance = 1f;
        public float m_MaximumDistance = 5000f;

        protected PositionPredictor m_Predictor = new PositionPredictor();
        protected Vector3 m_PreviousCameraPosition = Vector3.zero;

        // The soft zone in screen fractions (0..1).
        public Rect SoftGuideRect = new Rect(0.1f, 0.1f, 0.8f, 0.8f);

        public Vector3 TrackedPoint { get; protected set; }

        public CinemachineTargetGroup TargetGroup
        {
            get { Transform follow = FollowTarget; return follow == null ? null : follow.GetComponent<CinemachineTargetGroup>(); }
        }

        public override bool IsValid
        {
            get { return enabled && FollowTarget != null; }
        }

        public override CinemachineCore.Stage Stage
        {
            get { return CinemachineCore.Stage.Body; }
        }

        public override void MutateCameraState(ref CameraState curState, float deltaTime)
        {
            if (IsValid)
            {
                TrackedPoint = FollowTarget.position;
                m_Predictor.AddPosition(TrackedPoint, deltaTime);
                curState.RawPosition = TrackedPoint - curState.RawOrientation * Vector3.forward * m_CameraDistance;
                m_PreviousCameraPosition = curState.RawPosition;
            }
        }

        // A rect in screen fractions (y down) as a rect in camera-plane units, centred on the view axis,
        // for a view half-height of orthoSize.
        protected Rect ScreenToOrtho(Rect rScreen, float orthoSize, float aspect)
        {
            float xMin = 2f * orthoSize * aspect * (rScreen.xMin - 0.5f);
            float xMax = 2f * orthoSize * aspect * (rScreen.xMax - 0.5f);
            float yMin = 2f * orthoSize * (0.5f - rScreen.yMax);
            float yMax = 2f * orthoSize * (0.5f - rScreen.yMin);
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        // How far a point lies outside a rect, per axis (zero inside it).
        protected Vector3 OrthoOffsetToScreenBounds(Vector3 targetPos2D, Rect screenRect)
        {
            Vector3 delta = Vector3.zero;
            if (targetPos2D.x < screenRect.xMin)
            {
                delta.x += targetPos2D.x - screenRect.xMin;
            }
            if (targetPos2D.x > screenRect.xMax)
            {
                delta.x += targetPos2D.x - screenRect.xMax;
            }
            if (targetPos2D.y < screenRect.yMin)
            {
                delta.y += targetPos2D.y - screenRect.yMin;
            }
            if (targetPos2D.y > screenRect.yMax)
            {
                delta.y += targetPos2D.y - screenRect.yMax;
            }
            return delta;
        }
    }
}
