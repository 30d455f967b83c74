using UnityEngine;
using Cinemachine;

namespace Cinemachine
{
    [DocumentationSortingAttribute(27f, DocumentationSortingAttribute.Level.UserRef)]
    [AddComponentMenu("")] // Don't display in add component menu
    [RequireComponent(typeof(CinemachinePipeline))]
    [SaveDuringPlay]
    public class CinemachineSameAsFollowObject : CinemachineComponentBase
    {
        /// <summary>A valid FollowTarget is required</summary>
        public override bool IsValid { get { return enabled && FollowTarget != null; } }

        /// <summary>Get the Cinemachine Pipeline stage that this component implements.
        /// Always returns the Aim stage</summary>
        public override CinemachineCore.Stage Stage { get { return CinemachineCore.Stage.Aim; } }

        /// <summary>Applied the tracked target's rotation, with an offset</summary>
        /// <param name="curState">The current camera state</param>
        /// <param name="deltaTime">Used for damping.  If less than
        /// 0, no damping is done.</param>
        public override void MutateCameraState(ref CameraState curState, float deltaTime)
        {
            if (IsValid)
            {
                // The target's world rotation is copied unchanged. Position belongs to the Body
                // stage, and deltaTime is unused, so no damping happens.
                curState.RawOrientation = FollowTarget.transform.rotation;
            }
        }
    }
}
