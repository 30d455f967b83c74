using UnityEngine;

namespace Cinemachine
{
    [DocumentationSortingAttribute(23f, DocumentationSortingAttribute.Level.UserRef)]
    [AddComponentMenu("")] // Don't display in add component menu
    [RequireComponent(typeof(CinemachinePipeline))]
    [SaveDuringPlay]
    public class CinemachineHardLockToTarget : CinemachineComponentBase
    {
        /// <summary>A valid FollowTarget is required</summary>
        public override bool IsValid { get { return enabled && FollowTarget != null; } }

        /// <summary>Get the Cinemachine Pipeline stage that this component implements.
        /// Always returns the Body stage</summary>
        public override CinemachineCore.Stage Stage { get { return CinemachineCore.Stage.Body; } }

        /// <summary>Applies the position of the target</summary>
        /// <param name="curState">The current camera state</param>
        /// <param name="deltaTime">Used for damping.  If less than
        /// 0, no damping is done.</param>
        public override void MutateCameraState(ref CameraState curState, float deltaTime)
        {
            // Position is copied exactly with no offset. deltaTime is unused, so there is no lag,
            // and an invalid state leaves earlier RawPosition untouched.
            if (IsValid)
                curState.RawPosition = FollowTarget.position;
        }
    }
}
