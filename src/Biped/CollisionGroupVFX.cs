/*
 * Spreads one collision effect over a whole rigidbody hierarchy. Awake gives each child rigidbody
 * a CollisionVFX that shares this component's matcher and speed threshold and reports its hits
 * back here. PlayEffect then plays them through the single VFXTrigger on this object, with
 * delayTimer spacing the effects out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Biped
{
    public class CollisionGroupVFX : AOIBehaviour
    {
        public GameObjectMatcher matcher = new GameObjectMatcher();
        public float hitVelocityThrelhold = 0.6f;
        public List<Rigidbody> ignoreRbs = new List<Rigidbody>();
        public List<PhycisMaterialVFXDescription> triggerInfo = new List<PhycisMaterialVFXDescription>();
        public FloatTimer delayTimer;
        List<CollisionVFX> vfxEffects = new List<CollisionVFX>();
        void Awake()
        {
            Rigidbody[] childRigs = GetComponentsInChildren<Rigidbody>();
            foreach (var rig in childRigs)
            {
                // Every child gets the same matcher instance, so a later change to it reaches all
                // of them.
                var c = rig.gameObject.AddComponent<CollisionVFX>();
                c.vfxTrigger = GetComponent<VFXTrigger>();
                c.matcher = matcher;
                c.hitVelocityThrelhold = hitVelocityThrelhold;
                c.groupEffect = this;
                vfxEffects.Add(c);
            }
        }
        public void PlayEffect(Rigidbody souce, Rigidbody target, GameObject particleVFX, Vector3 pos, Quaternion rot)
        {
            // A skipped hit leaves the timer running, whether it came too early or hit an ignored
            // body; only a played hit restarts it.
            if (delayTimer.Finish)
            {
                if (!ignoreRbs.Contains(target))
                {
                    var vfxTri = GetComponent<VFXTrigger>();
                    if (vfxTri != null)
                    {
                        vfxTri.ChangePrefab(particleVFX);
                        vfxTri.Init();
                        vfxTri.PlayEffect(pos, rot);
                    }
                    delayTimer.Reset();
                }
            }
        }
        void Update()
        {
            delayTimer.Tick(Time.deltaTime);
        }
    }
}
