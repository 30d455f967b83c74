/*
 * Base for cameras that creatures attach to. Awake caches the Camera, Initialize stores the level,
 * and AddCreature links a creature back to this camera and records it in creatureList. Render and
 * the two properties are defaults for subclasses to override: the base supports all camera modes
 * and moves along its transform's forward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(Camera))]
    public class BaseCamera : AOIBehaviour
    {
        [NonSerialized]
        public Quaternion inputDefaultCameraRotation = Quaternion.identity;
        [ReadOnly]
        public Camera               thisCamera;
        [ReadOnly]
        public Level                level;
        [ReadOnly]
        public List<Creature>       creatureList;


        public virtual void Awake()
        {
            thisCamera = GetComponent<Camera>();
        }

        public virtual bool Initialize(Level l)
        {
            level = l;
            return true;
        }

        public virtual void AddCreature(Creature creature)
        {
            creature.SetAttachedCamera(this);
            creatureList.Add(creature);
        }

        public virtual void Render(float deltaTime, float mix) { }

        public virtual void RemoveCreature(Creature creature)
        {
            // Removing a creature that is not in the list does nothing, and the creature's
            // attached camera is left as it was.
            creatureList.Remove(creature);
        }

        public virtual CameraMode SupportMode
        {
            get { return CameraMode.CM_ALL; }
        }

        public virtual Vector3 MoveForwardDirection
        {
            get { return transform.forward; }
        }
    }
}
