// Stand-in for Cinemachine (Unity), namespace Cinemachine: virtual cameras, their pipeline stages and the
// brain. A virtual camera builds its CameraState from its transform, Follow/LookAt and lens, runs the stage
// components on it (Body, Aim, ...) and moves to the result; the brain picks the live camera (highest
// Priority, the one moved to the top of its sub-queue last on a tie) and follows it. No blending is done:
// the brain holds its blend setting only.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        int Priority { get; set; }
        GameObject VirtualCameraGameObject { get; }
        CameraState State { get; }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        private static readonly List<CinemachineVirtualCameraBase> active = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;
        public bool aoiActive = true;

        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public abstract Transform LookAt { get; set; }
        public abstract Transform Follow { get; set; }
        public abstract CameraState State { get; }

        public GameObject VirtualCameraGameObject
        {
            get { return this == null ? null : gameObject; }
        }

        internal abstract void UpdateCameraState(Vector3 worldUp, float deltaTime);

        public void MoveToTopOfPrioritySubqueue()
        {
            if (active.Remove(this))
            {
                active.Add(this);
            }
        }

        protected virtual void OnEnable()
        {
            active.Remove(this);
            active.Add(this);
        }

        protected virtual void OnDisable()
        {
            active.Remove(this);
        }

        internal static CinemachineVirtualCameraBase Live()
        {
            CinemachineVirtualCameraBase best = null;
            foreach (CinemachineVirtualCameraBase vcam in active)
            {
                if (vcam != null && vcam.isActiveAndEnabled && (best == null || vcam.Priority >= best.Priority))
                {
                    best = vcam;
                }
            }
            return best;
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_LookAt;
        public Transform m_Follow;
        public LensSettings m_Lens = LensSettings.Default;

        private CameraState state;
        private LensSettings startLens;
        private bool started;

        private void Start()
        {
            startLens = m_Lens;
            started = true;
        }

        // Puts the lens back as it was when the camera started.
        public void ResetCameraSettings()
        {
            if (started)
            {
                m_Lens = startLens;
            }
        }

        public override Transform LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }

        public override Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }

        public override CameraState State
        {
            get { return state; }
        }

        internal override void UpdateCameraState(Vector3 worldUp, float deltaTime)
        {
            CameraState next = new CameraState();
            next.Lens = m_Lens;
            next.ReferenceUp = worldUp;
            next.ReferenceLookAt = m_LookAt != null ? m_LookAt.position : CameraState.kNoPoint;
            next.RawPosition = transform.position;
            next.RawOrientation = transform.rotation;
            next.OrientationCorrection = Quaternion.identity;
            List<CinemachineComponentBase> stages = new List<CinemachineComponentBase>(GetComponentsInChildren<CinemachineComponentBase>());
            stages.Sort((a, b) => a.Stage.CompareTo(b.Stage));
            foreach (CinemachineComponentBase stage in stages)
            {
                if (stage.enabled)
                {
                    stage.MutateCameraState(ref next, deltaTime);
                }
            }
            state = next;
            transform.position = next.RawPosition;
            transform.rotation = next.RawOrientation;
        }
    }

    public sealed class CinemachinePipeline : MonoBehaviour
    {
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        protected const float Epsilon = 0.0001f;

        public CinemachineVirtualCameraBase VirtualCamera
        {
            get { return GetComponentInParent<CinemachineVirtualCameraBase>(); }
        }

        public Transform FollowTarget
        {
            get { CinemachineVirtualCameraBase vcam = VirtualCamera; return vcam == null ? null : vcam.Follow; }
        }

        public Transform LookAtTarget
        {
            get { CinemachineVirtualCameraBase vcam = VirtualCamera; return vcam == null ? null : vcam.LookAt; }
        }

        public CameraState VcamState
        {
            get { CinemachineVirtualCameraBase vcam = VirtualCamera; return vcam == null ? new CameraState() : vcam.State; }
        }

        public abstract bool IsValid { get; }

        public abstract CinemachineCore.Stage Stage { get; }

        public abstract void MutateCameraState(ref CameraState curState, float deltaTime);
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            Cut,
            EaseInOut,
            EaseIn,
            EaseOut,
            HardIn,
            HardOut,
            Linear
        }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        private ICinemachineCamera live;

        public ICinemachineCamera ActiveVirtualCamera
        {
            get { return live; }
        }

        public void Render(float deltaTime, float mix)
        {
            CinemachineVirtualCameraBase vcam = CinemachineVirtualCameraBase.Live();
            live = vcam;
            if (vcam == null)
            {
                return;
            }
            // Vector3.up is always used as world up. Cinemachine's brain takes world up from its
            // world-up override transform when one is set.
            vcam.UpdateCameraState(Vector3.up, deltaTime);
            CameraState state = vcam.State;
            transform.position = state.CorrectedPosition;
            transform.rotation = state.CorrectedOrientation;
        }
    }
}
