/*
 * Switches the parent Environment to a fog preset while a collider named CoreBody is inside this
 * trigger. On exit it restores the previous fog, unless m_StayInTrigger is set.
 */
using UnityEngine;

namespace Biped
{
    public class EnvironmentTrigger : MonoBehaviour
    {
        [SerializeField]
        private int m_PresetIndex;

        [SerializeField]
        private bool m_StayInTrigger;

        [SerializeField]
        private bool m_OnlyLQ;

        /// <summary>
        /// Passed unchanged to ActiveFogConfig together with the preset index.
        /// </summary>
        [SerializeField]
        private float m_CameraFarClipPlaneOverride = -1;

        [SerializeField]
        private bool m_Switch;

        Environment m_Environment;

        private void Awake()
        {
            // Destroy only takes effect at the end of the frame, so the Environment lookup below
            // still runs for a removed object.
            if (m_OnlyLQ && !Optimizer.IsLowQuality())
            {
                Destroy(gameObject);
            }

            if (m_Switch && Application.platform != RuntimePlatform.Switch)
            {
                Destroy(gameObject);
            }

            m_Environment = transform.GetComponentInParent<Environment>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.name.Equals("CoreBody"))
            {
                m_Environment.ActiveFogConfig(m_PresetIndex,m_CameraFarClipPlaneOverride);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // With this set, the preset chosen on entry stays in force after CoreBody leaves.
            if (m_StayInTrigger)
                return;

            if (other.name.Equals("CoreBody"))
            {
                m_Environment.RestoreFogConfig();
            }
        }
    }
}
