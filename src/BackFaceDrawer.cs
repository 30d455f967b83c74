/*
 * While enabled, registers this object's Renderer with CommandBufferManager so it is drawn into
 * the back-depth buffer, and unregisters it on disable; each change rebuilds that buffer.
 */
using UnityEngine;

    [RequireComponent(typeof(Renderer))]
    public class BackFaceDrawer : MonoBehaviour
    {
        private void OnEnable()
        {
            RegisterRender();
        }

        private void OnDisable()
        {
            DegisterRender();
        }

        private void RegisterRender()
        {
            CommandBufferManager.RegisterRender(GetComponent<Renderer>());
        }
        private void DegisterRender()
        {
            CommandBufferManager.DegisterRender(GetComponent<Renderer>());

        }
    }
