/*
 * Creates the creature's UI canvases from prefabs and keeps the world-space one on the creature.
 * Init looks up the Creature on the same entity through the ECS. InstantiateUI and
 * InstantiateCameraUI then create and initialise the canvases for it. Render moves the world
 * canvas to the core rigidbody and turns it to face along the attached camera.
 */
using UnityEngine;
using UnityEngine.AI;
using Rewired;
using Photon.Realtime;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using DG.Tweening;

namespace Biped
{
    public class CreatureUI : EntityBehaviourComponent
    {
        private Creature creature;
        [ReadOnly]
        public UICreatureCanvas uiCreatureCanvas;
        [ReadOnly]
        public UICreatureCanvas uiCreatureCameraCanvas;
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_CreatureUI; } }
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            Entity e = ECS.Current.GetEntity(id);
            creature = (Creature)e.GetEntityComponent(EntityComponentType.ECT_Creature);
        }

        public void InstantiateUI(GameObject uiPrefab)
        {
            // The world canvas is parented under this object, while the camera canvas below is
            // created unparented at the origin.
            uiCreatureCanvas = GameObject.Instantiate(uiPrefab, this.gameObject.transform).GetComponent<UICreatureCanvas>();
            uiCreatureCanvas.Initialize(creature);
        }

        public void InstantiateCameraUI(GameObject uiCameraPrefab)
        {
            uiCreatureCameraCanvas = GameObject.Instantiate(uiCameraPrefab, Vector3.zero, Quaternion.identity).GetComponent<UICreatureCanvas>();
            uiCreatureCameraCanvas.Initialize(creature);
        }

        public override void Render(float deltaTime, float mix)
        {
            // Runs only when both the canvas and an attached camera exist. The camera canvas is
            // not moved here.
            if (uiCreatureCanvas && creature.attachedCamera)
            {
                uiCreatureCanvas.transform.position = creature.ragdoll.corePart.rigidbody.position;
                // Setting forward to the camera's forward keeps the canvas flat to the view.
                uiCreatureCanvas.transform.forward = creature.attachedCamera.transform.forward;
            }
        }
    }
}
