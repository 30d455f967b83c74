using UnityEngine;
using Cinemachine;

namespace Cinemachine
{
    [DocumentationSortingAttribute(23f, DocumentationSortingAttribute.Level.UserRef)]
    [AddComponentMenu("")] // Don't display in add component menu
    [RequireComponent(typeof(CinemachinePipeline))]
    [SaveDuringPlay]
    public class CinemachineHardLookAt : CinemachineComponentBase
    {
        /// <summary>A valid LookAt target is required.</summary>
        public override bool IsValid
        {
            get { return enabled && LookAtTarget != null; }
        }

        /// <summary>Get the Cinemachine Pipeline stage that this component implements.
        /// Always returns the Aim stage</summary>
        public override CinemachineCore.Stage Stage { get { return CinemachineCore.Stage.Aim; } }

        /// <summary>Applies the composer rules and orients the camera accordingly</summary>
        /// <param name="curState">The current camera state</param>
        /// <param name="deltaTime">Used for damping.  If less than
        /// 0, no damping is done.</param>
        public override void MutateCameraState(ref CameraState curState, float deltaTime)
        {
            if (IsValid && curState.HasLookAt)
            {
                Vector3 fwd = curState.ReferenceLookAt - curState.CorrectedPosition;
                // A look-at point on top of the camera has no direction, so the orientation is
                // left as it was.
                if (fwd.magnitude > Epsilon)
                {
                    // When the direction is parallel to up, LookRotation has no defined roll.
                    // FromToRotation is used instead, and the roll is then not tied to
                    // ReferenceUp.
                    if (Vector3.Cross(fwd.normalized, curState.ReferenceUp).magnitude < Epsilon)
                    {
                        curState.RawOrientation = Quaternion.FromToRotation(Vector3.forward, fwd);
                    }
                    else
                    {
                        curState.RawOrientation = Quaternion.LookRotation(fwd, curState.ReferenceUp);
                    }
                }
            }
        }
    }
}
