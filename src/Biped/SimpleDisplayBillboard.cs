/*
 * Turns anchorTrans each frame to face the same way as the first camera in the global camera
 * config. The work is skipped while loading, when there is no current ECS, or when no camera is
 * configured. With verticalAlignTag off, the anchor copies the camera's forward and up exactly.
 * With it on, the anchor stays upright against gravity and follows only the camera's heading.
 */
using UnityEngine;

namespace Biped
{
    public class SimpleDisplayBillboard : AOIBehaviour
    {
        #region Basic
        [Header("Basic")]
        //  Whether to align with the gravity direction or not.
        public bool verticalAlignTag;

        #endregion

        #region Reference

        [Header("Reference")]
        public Transform anchorTrans;

        #endregion

        #region Event Function

        private void Update()
        {
            RotationUpdate();
        }

        #endregion

        #region Function

        private void RotationUpdate()
        {
            if (!anchorTrans || GameState.isLoading || ECS.Current == null)
                return;
            var cameraConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
            if (cameraConfig && cameraConfig.cameras != null && cameraConfig.cameras.Count > 0)
            {
                var targetCam = cameraConfig.cameras[0].thisCamera;
                if (!verticalAlignTag)
                {
                    // Matching the camera's own forward and up makes the anchor parallel to the
                    // view plane, including any camera roll.
                    anchorTrans.rotation = Quaternion.LookRotation(targetCam.transform.forward, targetCam.transform.up);
                }
                else
                {
                    // Gravity's direction is treated as down. Projecting the camera's forward onto
                    // the plane normal to it removes pitch: with default gravity (0,-9.81,0), a
                    // camera looking 45 degrees downward gives a level forward. The up vector used
                    // is the opposite of gravity.
                    var vertialAlignDirection = Physics.gravity.normalized;
                    var horizonalAlignDirection = Vector3.ProjectOnPlane(targetCam.transform.forward, vertialAlignDirection).normalized;
                    anchorTrans.rotation = Quaternion.LookRotation(horizonalAlignDirection, -vertialAlignDirection);
                }
            }
        }

        #endregion
    }
}
