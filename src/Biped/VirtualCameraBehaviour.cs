/*
 * Brings a Cinemachine virtual camera in and out through switch-synchronised calls by changing its
 * priority, with tick timers that undo the change. ActiveCamera raises the priority and starts
 * activeDurationTimer, which drops it to 0 on expiry. DeactiveCamera drops the priority to 0 and
 * starts wakeupTimer, which restores activePriority. The public entry points and the timers act
 * only on the authority.
 */
using System;
using Cinemachine;
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClassAttribute]
    [RequireComponent(typeof(CinemachineVirtualCameraBase))]
    public class VirtualCameraBehaviour : EntityLogicComponent
    {
        [ReadOnly] public CinemachineVirtualCameraBase virtualCamera;

        [ReadOnly] public float time = 0;

        public TickTimer activeDurationTimer;

        public TickTimer wakeupTimer;

        private static bool CameraLocalAuth;

        [Tooltip("<=0 forever ; >0 durationTime")]
        [LabelOverride("Set Priority")]
        public int activePriority = 11;

        public string name_;
        
        void Awake()
        {
            virtualCamera = GetComponent<CinemachineVirtualCameraBase>();
            name_ = gameObject.name;
        }

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_VirtualCamera; }
        }

        /// <summary>
        /// Passes the flag to the camera's aoiActive only while aoiFlag is true after the base
        /// update.
        /// </summary>
        public override void UpdateAOIFlag(bool flag)
        {
            base.UpdateAOIFlag(flag);
            if (aoiFlag)
            {
                virtualCamera.aoiActive = flag;
            }
        }

        public override void Tick(int tickID)
        {
            if(!gameAuthority) return;
            // Only timers whose time is positive are ticked; otherwise the priority set by the
            // last activation or deactivation stays.
            if (activeDurationTimer.time > 0)
            {
                if(activeDurationTimer.Tick())
                    virtualCamera.Priority = 0;
            }

            if (wakeupTimer.time > 0)
            {
                if(wakeupTimer.Tick())
                    virtualCamera.Priority = activePriority;
            }
        }

        [SwitchSynchronizeMethodAttribute]
        public void ActiveCamera(float time)
        {
            if(!gameAuthority) return;
            DoActiveCamera(time);
        }

        void DoActiveCamera(float time)
        {
            // An override of -1 means none. Otherwise the far clip plane is lowered to the
            // override and never raised.
            if (Environment.I != null && Environment.I.CameraFarClipPlaneOverride != -1)
            {
                CinemachineVirtualCamera camera = GetComponent<CinemachineVirtualCamera>();
                if (camera != null)
                    camera.m_Lens.FarClipPlane = Mathf.Min(Environment.I.CameraFarClipPlaneOverride, camera.m_Lens.FarClipPlane);
            }
            virtualCamera.Priority = activePriority;
            // Among cameras of equal priority, this makes this camera the most recent one, so it
            // wins the tie.
            virtualCamera.MoveToTopOfPrioritySubqueue();
            // Converts seconds to ticks at sixty per second: 2 seconds gives 120 ticks.
            activeDurationTimer.Reset((int)(time / TimeUtil.ONE_DIVIDED_BY_SIXTY));
        }

        [SwitchSynchronizeMethodAttribute]
        public void DeactiveCamera(float time)
        {
            if(!gameAuthority) return;
            DoDeactiveCamera(time);
        }

        void DoDeactiveCamera(float time)
        {
            virtualCamera.Priority = 0;
            virtualCamera.MoveToTopOfPrioritySubqueue();
            wakeupTimer.Reset((int)(time / TimeUtil.ONE_DIVIDED_BY_SIXTY));
        }

        //Deprecated 统一接口名并由对方负责管理
        [SwitchSynchronizeMethodAttribute]
        public void Push()
        {
            ActiveCamera(time);
        }

        /// <summary>
        /// Push and Replace both activate using the serialized time field.
        /// </summary>
        [SwitchSynchronizeMethodAttribute]
        public void Replace()
        {
            ActiveCamera(time);
        }

        [SwitchSynchronizeMethodAttribute]
        public void Pop()
        {
            // -1 second converts to -60 ticks for the wakeup timer.
            DeactiveCamera(-1);
        }
    }
}
