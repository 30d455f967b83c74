/*
 * Turns one qualifying collision into one particle effect at the average contact point, turned by
 * the average contact normal. ProcessCollisionEnter filters by matcher, relative speed and
 * filterCollider, and picks a prefab from the other collider's physic material. It then plays the
 * effect on its own VFXTrigger, or hands it to groupEffect when a CollisionGroupVFX has set one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Biped
{
    public class CollisionVFX : AOIBehaviour
    {
        [System.NonSerialized]
        public VFXTrigger vfxTrigger;
        public List<PhycisMaterialVFXDescription> triggerInfo = new List<PhycisMaterialVFXDescription>();
        public GameObjectMatcher matcher = new GameObjectMatcher();
        public float hitVelocityThrelhold = 0.6f;
        public List<Collider> filterCollider = new List<Collider>();
        private Rigidbody rb;
        [NonSerialized]
        public CollisionGroupVFX groupEffect;

        void Awake()
        {
            rb = GetComponent<Rigidbody>();
            // When CollisionGroupVFX adds this component to an active object, Awake runs inside
            // AddComponent before the group assigns vfxTrigger. This lookup therefore searches the
            // component's own object, and the group's value replaces it afterwards.
            if (!vfxTrigger)
            {
                vfxTrigger = GetComponent<VFXTrigger>();
            }
        }

        GameObject GetVFX(PhysicMaterial mat)
        {
            BipedMaterialState state = PhyMatConfig.Instance.Query(mat);
            for (int i = 0; i < triggerInfo.Count; ++i)
            {
                // The first entry that shares any flag bit with the material's state wins, so list
                // order sets priority. With no match, or with an empty list as on components the
                // group creates, the trigger's current prefab is used.
                if ((triggerInfo[i].state & state) != 0)
                {
                    return triggerInfo[i].vfxPrefab;
                }
            }
            return vfxTrigger.particlePrefab;
        }

        Quaternion GetRotation(ContactPoint[] points)
        {
            Quaternion rot = transform.rotation;
            if (points.Length != 0)
            {
                rot = Quaternion.identity;
                Vector3 normal = Vector3.zero;
                for (int i = 0; i < points.Length; ++i)
                {
                    normal += points[i].normal;
                }
                normal /= points.Length;
                // Vector3.forward stays the look direction and the averaged normal becomes the up
                // axis. Normals (0,1,0) and (1,0,0) average to (0.5,0.5,0), which tilts the effect
                // 45 degrees.
                rot = Quaternion.LookRotation(Vector3.forward, normal);
            }
            return rot;
        }

        Vector3 GetPosition(ContactPoint[] points)
        {
            Vector3 pos = transform.position;
            if (points.Length != 0)
            {
                pos = Vector3.zero;
                for (int i = 0; i < points.Length; ++i)
                {
                    // Averages the contact points, so points (0,0,0) and (2,0,0) give (1,0,0);
                    // with no contacts the object's own position is kept.
                    pos += points[i].point;
                }
                pos /= points.Length;
            }
            return pos;
        }
        
        public void ProcessCollisionEnter(Collision collision)
        {
            if (!matcher.IsMatching(collision.gameObject))
            {
                return;
            }

            if (collision.relativeVelocity.magnitude < hitVelocityThrelhold)
            {
                return;
            }

            for (int i = 0; i < collision.contacts.Length; ++i)
            {
                // Only the first accepted contact is used before the loop breaks, so one collision
                // plays at most one effect. An empty filterCollider accepts any contact.
                if (filterCollider.Count == 0 || filterCollider.Contains(collision.contacts[i].otherCollider))
                {
                    if (groupEffect == null)
                    {
                        vfxTrigger.ChangePrefab(GetVFX(collision.collider.material));
                        vfxTrigger.Init();
                        vfxTrigger.PlayEffect(GetPosition(collision.contacts), GetRotation(collision.contacts));
                    }
                    else
                    {
                        groupEffect.PlayEffect(rb, collision.rigidbody, GetVFX(collision.collider.material), GetPosition(collision.contacts), GetRotation(collision.contacts));
                    }
                    break;
                }
            }
        }
        void OnCollisionEnter(Collision collision)
        {
            ProcessCollisionEnter(collision);
        }
    }
}
