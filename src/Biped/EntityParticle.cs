/*
 * Spawns particle effects under a shared root object and removes timed ones when their duration
 * runs out. A creature asks for an effect at a position, and CreatureParticle drops it straight
 * down onto the scene. EntityParticleSystem then instantiates the prefab, wraps it in a
 * ParticleContainer, and keeps a ParticleUnit record that Tick counts down each frame.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace Biped
{
    public class CreatureParticle : CreatureComponent
    {
        public override CreatureComponentType ComponentType => CreatureComponentType.CCT_Particle;


        public void PlayCreatureFX(string name, float durtime, Vector3 pos, Vector3 offset)
        {
            PlayProjectorFX(name, durtime, pos,offset);

        }

        private void PlayProjectorFX(string name, float durtime, Vector3 pos, Vector3 offset)
        {
            // Casts straight down with no distance limit against the static and dynamic scene
            // layers, ignoring trigger colliders; the debug line is drawn only on a hit.
            LayerMask layerMask = (LayerMask)LayerMask.GetMask("StaticScene", "DynamicScene");
            RaycastHit raycastHitData;
            bool hitSuccess = Physics.Raycast(pos, -Vector3.up, out raycastHitData, float.PositiveInfinity, layerMask, QueryTriggerInteraction.Ignore);
            if (hitSuccess)
            {
                UnityEngine.Debug.DrawLine(pos, raycastHitData.point);
            }

            EntityParticleSystem pSys = (EntityParticleSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_ParticleSystem);
            if (pSys != null)
            {
                // The effect is placed at the ground point plus the given offset and has a fixed
                // lifetime of durtime seconds.
                pSys.PlayParticle(raycastHitData.point + offset, name, true, durtime);
            }

        }


    }


    /// <summary>
    /// Bookkeeping for one spawned effect. durtime is the remaining lifetime in seconds, and Tick
    /// counts it down only when bFixTime is set.
    /// </summary>
    public class ParticleUnit
    {
     
        public string strName;
        public float durtime;
        public Vector3 pos;
        public ParticleContainer container;
        public bool bFixTime = true;
    }

    public class EntityParticleSystem : EntityLogicSystem
    {
        /// <summary>
        /// Parent of all spawned effects, created at the origin from the ParticalSysMgr prefab,
        /// either in Init or on the first play.
        /// </summary>
        private GameObject objRoot = null;
        List<ParticleUnit> listParticleCt = new List<ParticleUnit>();
        List<ParticleUnit> listRemovePt = new List<ParticleUnit>();

        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
            if (objRoot == null)
            { 
                var objRs = Resources.Load("Prefab/Particle/ParticalSysMgr") as GameObject;
                objRoot = UnityEngine.Object.Instantiate(objRs, new Vector3(0, 0, 0), Quaternion.identity);
             
            }
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_ParticleSystem;
        }

        public override void Tick(int tickID)
        {
            foreach (var t in listParticleCt)
            {
                if(t.bFixTime) // 固定时间
                {
                    // Counts down by frame time, not by tick. For example, a 2-second effect is
                    // destroyed on the first Tick after its remaining time drops below zero.
                    t.durtime -= Time.deltaTime;
                    if (t.durtime < 0)
                    {
                        if (t.container != null)
                        {
                            GameObject.Destroy(t.container.gameObject);
                        }
                        // Removal is deferred because changing listParticleCt inside its own
                        // foreach would throw.
                        listRemovePt.Add(t);
                    }
                }
              
            }

            // 移除
            if(listRemovePt.Count > 0)
            {
                foreach(var t in listRemovePt)
                {
                    listParticleCt.Remove(t);
                }

                listRemovePt.Clear();
            }


        }

        public void PlayParticle(Vector3 pos, string strParticleName, bool bFixedTime, float time)
        {
            if (objRoot == null)
            {
                var objRs = Resources.Load("Prefab/Particle/ParticalSysMgr") as GameObject;
                objRoot = UnityEngine.Object.Instantiate(objRs, new Vector3(0, 0, 0), Quaternion.identity);
            }

            if (objRoot != null)
            {
                // strParticleName is used directly as the Resources path of the effect prefab.
                var objRs = Resources.Load(strParticleName) as GameObject;
                GameObject partCt = GameObject.Instantiate(objRs, objRoot.transform);
               
                if (partCt != null)
                {
                    partCt.transform.position = pos;
                    var pParticle = partCt.AddComponent<ParticleContainer>();

                    var pUnit = new ParticleUnit();
                    pUnit.bFixTime = bFixedTime;
                    pUnit.strName = strParticleName;
                    pUnit.durtime = time;
                    pUnit.pos = pos;
                    pUnit.container = pParticle;
                    listParticleCt.Add(pUnit);

     
                    // Effects without a fixed time are recorded too, but Tick never expires them.
                    pParticle.PlayParticle(true);
                  

                 
                }

            }

        }


    }

    public class ParticleRoot : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
