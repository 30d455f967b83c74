/*
 * Caps how fast each rigidbody in the hierarchy moves along gravity and across it. Awake caches
 * the rigidbodies and an optional ForceController, whose forceDirection replaces defGravity as the
 * vertical axis. VelocityLimitUpdate then brakes the two parts of the velocity separately.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class VelocityController : AOIBehaviour
    {
        public float maxHorizontalSpeed = 10.0f;
        public float maxVerticalSpeed = 10.0f;

        public float maxSpeedDrag = 20.0f;
        /// <summary>
        /// This is read from Physics.gravity when the component is constructed.
        /// </summary>
        public Vector3 defGravity = Physics.gravity.normalized;

        [System.NonSerialized]
        public List<Rigidbody> rigList;
        [System.NonSerialized]
        public ForceController gravityController;
        public void Awake()
        {
            Rigidbody[] rigs = GetComponentsInChildren<Rigidbody>();
            rigList = new List<Rigidbody>(rigs);
            gravityController = GetComponent<ForceController>();
        }
        void FixedUpdate()
        {
        }
        void VelocityLimitUpdate()
        {
            Vector3 gravityDir = gravityController ? gravityController.forceDirection : defGravity;
            foreach (var rig in rigList)
            {
                Vector3 horizontalV = Vector3.ProjectOnPlane(rig.velocity, gravityDir);
                Vector3 horizontalDir = horizontalV.normalized;
                float horizontalSpeed = horizontalV.magnitude;
                if (horizontalSpeed > maxHorizontalSpeed)
                {
                    // Each step removes a share of the excess, not all of it. With maxSpeedDrag 20
                    // and a 0.02 s step the share is 0.4, so 15 m/s against a limit of 10 drops to
                    // 13. A share of 1 or more removes the whole excess.
                    rig.AddForce(-horizontalDir * (horizontalSpeed - maxHorizontalSpeed) * Mathf.Clamp01(maxSpeedDrag * Time.fixedDeltaTime), ForceMode.VelocityChange);
                }

                Vector3 verticalV = Vector3.Project(rig.velocity, gravityDir);
                Vector3 verticalDir = verticalV.normalized;
                float verticalSpeed = verticalV.magnitude;
                if (verticalSpeed > maxVerticalSpeed)
                {
                    rig.AddForce(-verticalDir * (verticalSpeed - maxVerticalSpeed) * Mathf.Clamp01(maxSpeedDrag * Time.fixedDeltaTime), ForceMode.VelocityChange);
                }
            }
        }
    }
}
