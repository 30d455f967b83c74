/*
 * Spring-style helpers that work out the torque or force needed to steer a rigidbody's orientation
 * or position toward a target. Each one predicts the state a short time ahead, 0.05 s by default,
 * from the current velocity or angular velocity. It then scales the remaining error by a spring
 * constant, and only AlignToVector applies the result itself.
 */
using UnityEngine;

namespace Biped
{
    public class PhysicsUtility
    {
        public static void AlignToVector(Rigidbody body, Vector3 alignmentVector, Vector3 targetVector, float spring, float maxTorque)
        {
            float predict_time = 0.05f;
            // The vector is turned by the angle the body would rotate in 0.05 s; at 2 rad/s that
            // is about 5.7 degrees.
            Vector3 predict_dir = Quaternion.AngleAxis(body.angularVelocity.magnitude * Mathf.Rad2Deg * predict_time, body.angularVelocity) * alignmentVector.normalized;
            Vector3 cross = Vector3.Cross(predict_dir.normalized, targetVector.normalized);
            // The cross product's length is the sine of the angle between the vectors, so Asin
            // recovers that angle in radians, at most pi/2, along the rotation axis.
            Vector3 new_align_dir = cross.normalized * Mathf.Asin(Mathf.Clamp01(cross.magnitude));
            body.AddTorque(Vector3.ClampMagnitude(spring * new_align_dir, maxTorque), ForceMode.Force);
        }
        public static Vector3 CalculateAlignmentDirection(Vector3 direction, Vector3 targetDirection, Vector3 angularVelocity, float torqueSpring, float predictTime = 0.05f)
        {
            Vector3 new_align_dir = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * predictTime, angularVelocity) * direction;
            return Vector3.Cross(new_align_dir.normalized, targetDirection).normalized * torqueSpring * Vector3.Angle(new_align_dir.normalized, targetDirection) * Mathf.Deg2Rad;
        }
        public static Vector3 CalculateAlignmentTorque(Quaternion rotation, Quaternion targetRotation, Vector3 angularVelocity, float torqueSpring, float predictTime = 0.05f)
        {
            Quaternion predictQua = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * predictTime, angularVelocity) * rotation;
            Quaternion rotationDiff = targetRotation * Quaternion.Inverse(predictQua);
            Vector3 axis_align = Vector3.zero;
            float angle_align = 0.0f;
            rotationDiff.ToAngleAxis(out angle_align, out axis_align);
            // ToAngleAxis can give angles up to 360, so angles past 180 are folded back to turn
            // the short way round.
            if (angle_align > 180.0f) angle_align -= 360.0f;
            return axis_align.normalized * torqueSpring * angle_align * Mathf.Deg2Rad;

        }
        public static Vector3 CalculateAlignmentForce(Vector3 position, Vector3 targetPosition, Vector3 velocity, float forceSpring, float predictTime = 0.05f)
        {
            // Example: position 0, velocity 10 and target 1 along one axis predict a position of
            // 0.5, leaving an offset of 0.5; with spring 100 the force is 50.
            Vector3 pos_predict = position + velocity * predictTime;
            Vector3 offset = targetPosition - pos_predict;
            return forceSpring * offset;
        }
    }
}
