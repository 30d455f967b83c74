/*
 * Pushes the settings stored on this object to the main camera when Apply is called. The first
 * camera in the global CameraConfig has its MainCamera forward set to camForward rotated by this
 * object's horizontal heading, and also receives the offset, pitch and distance.
 */
using UnityEngine;

namespace Biped
{
    public class MainCameraAdjust : MonoBehaviour
    {
        public Vector3 camForward = Vector3.forward;
        public Vector3 camOffset = Vector3.up;
        public float pitchAngle = 36;
        public float camDist = 6;

        public void Apply()
        {
            var tMainCamera = (ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig).cameras[0].GetComponent<MainCamera>();
            var rot = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, Vector3.up), Vector3.up);
            tMainCamera.SetCameraForward(rot * this.camForward);
            tMainCamera.SetCameraOffset(this.camOffset);
            tMainCamera.SetPitchAngle(this.pitchAngle);
            tMainCamera.SetCameraDistance(this.camDist);
        }
    }
}
