/*
 * Spawns particle-effect instances from a prefab and cleans them up once they finish. PlayEffect
 * creates an instance under root when one is needed, positions its ParticleSystem and plays it.
 * LateUpdate then watches activeParticleSys and destroys or hides each system that has finished.
 * particleSys and isLoop describe the latest instance, and assoicateObj maps each system to the
 * object that is destroyed. ChangePrefab and StopEffect let callers switch prefabs while a loop
 * winds down.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class VFXTrigger : AOIBehaviour {
        public GameObject particlePrefab;
        public Transform root;
        public bool playOnAwake;
        public bool spawnUnderLevel;
        public bool destructOnDone = true;
        private ParticleSystem particleSys;
        private bool isLoop;
        /// <summary>
        /// Holds the systems that may still be playing; LateUpdate removes each one once it has
        /// finished.
        /// </summary>
        private List<ParticleSystem> activeParticleSys = new List<ParticleSystem>();
        private Dictionary<ParticleSystem, GameObject> assoicateObj = new Dictionary<ParticleSystem, GameObject>();

        void Awake()
        {
            Init();
        }

        public void Init()
        {
            if (particlePrefab == null)
            {
                Debug.Log("Prefab is missing on VFXTrigger");
            }
            // A prefab that is a scene child serves as a hidden template, and CreateEffect
            // activates each copy made from it.
            if (particlePrefab && particlePrefab.transform.parent)
            {
                particlePrefab.SetActive(false);
            }

            if (root == null)
            {
                root = transform;
            }
            
            // spawnUnderLevel overrides root, so instances go under the current level instead of
            // this object.
            if (spawnUnderLevel)
            {
                root = Biped.Level.CurLevel.transform;
            }

            // Each call to Init with playOnAwake set creates another instance, and CollisionVFX
            // calls Init before every hit.
            if (playOnAwake)
            {
                CreateEffect();
            }
        }
        /// <summary>
        /// Loops are only told to stop, not destroyed; particleSys is cleared when the prefab
        /// differs, so the next play makes a new instance of it.
        /// </summary>
        public void ChangePrefab(GameObject prefab)
        {
            StopEffect();

            if (prefab != particlePrefab)
                particleSys = null;
            particlePrefab = prefab;
        }

        void CreateEffect()
        {
            // Without destructOnDone the one instance is kept and replayed; otherwise every play makes a
            // new instance, so quick repeated hits stack up effects.
            if (particlePrefab != null && (destructOnDone || particleSys == null))
            {
                GameObject go = Instantiate(particlePrefab, root);
                go.gameObject.SetActive(true);
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = particlePrefab.transform.localScale;

                // A looping system that is being replaced has its loop turned off, so it ends
                // after its current cycle and LateUpdate can clear it.
                if (particleSys != null && isLoop)
                {
                    StopLoopEffect();
                }
                // Only the first ParticleSystem in the instance is tracked, and its loop setting
                // decides how DoPlayEffect restarts it.
                particleSys = go.GetComponentInChildren<ParticleSystem>();
                if (particleSys != null)
                {
                    assoicateObj.Add(particleSys, go);
                    isLoop = particleSys.main.loop;
                    if (!activeParticleSys.Contains(particleSys))
                    {
                        activeParticleSys.Add(particleSys);
                    }
                }
            }
        }

        void LateUpdate()
        {
            if (activeParticleSys.Count > 0)
            {
                // i holds the live count and j steps back after each removal, so the entry shifted
                // into slot j is checked next.
                for (int i = activeParticleSys.Count, j = 0 ; j < i; ++j)
                {
                    // A system counts as finished when it is stopped and no particle remains in it
                    // or in its children.
                    if (activeParticleSys[j] != null && !activeParticleSys[j].isPlaying && !activeParticleSys[j].IsAlive(true))
                    {
                        if (destructOnDone)
                        {
                            if (activeParticleSys[j].gameObject != null)
                            {
                                if (assoicateObj.ContainsKey(activeParticleSys[j]))
                                {
                                    if (assoicateObj[activeParticleSys[j]])
                                    {
                                        GameObject target = assoicateObj[activeParticleSys[j]];
                                        assoicateObj.Remove(activeParticleSys[j]);
                                        Destroy(target);
                                    }
                                    // The current system is cleared only when it is the entry
                                    // that finished.
                                    if (particleSys == activeParticleSys[j])
                                        particleSys = null;
                                }
                            }
                        }
                        else
                        {
                            // Without destruction, the system is hidden but its key stays in
                            // assoicateObj, and the next play shows and replays it.
                            activeParticleSys[j].gameObject.SetActive(false);
                        }
                        activeParticleSys.RemoveAt(j);
                        --i; //也移除自己
                        --j;
                    }
                }
            }

        }

        void StopLoopEffect()
        {
            ParticleSystem.MainModule main = particleSys.main;
            // GetComponentsInChildren includes particleSys itself, so every system in the instance
            // stops looping.
            ParticleSystem[] targets = particleSys.GetComponentsInChildren<ParticleSystem>();
            if (targets.Length > 0)
            {
                for (int i = 0; i < targets.Length; ++i)
                {
                    main = targets[i].main;
                    main.loop = false;
                }
            }
            main = particleSys.main;
            main.loop = false;
        }

        public void StopEffect()
        {
            // One-shot effects are left to finish on their own.
            if (particleSys && isLoop)
            {
                StopLoopEffect();
            }
        }

        void DoPlayEffect()
        {
            if (particleSys)
            {
                // Reactivates an instance that LateUpdate hid when destructOnDone is off, and
                // registers it again for the finish check.
                particleSys.gameObject.SetActive(true);
                if (!activeParticleSys.Contains(particleSys))
                {
                    activeParticleSys.Add(particleSys);
                }
                // A loop has its loop flag restored, since StopLoopEffect may have cleared it, and
                // keeps running if it is already playing. A one-shot is stopped and restarted from
                // its first frame.
                if (isLoop)
                {
                    ParticleSystem.MainModule main = particleSys.main;
                    main.loop = true;
                    if (!particleSys.isPlaying)
                        particleSys.Play(true);
                }
                else
                {
                    particleSys.Stop(true);
                    particleSys.Play(true);

                }
            }
        }
        //生成特效实体
        public GameObject PlayEffect(Vector3 position, Quaternion rotation)
        {
            CreateEffect();
            GameObject effectObject = null;
            if (particleSys)
            {
                // The ParticleSystem's own object is placed in world space, not the instance root.
                // The return value is that root, or null when no system was found.
                particleSys.gameObject.transform.position = position;
                particleSys.gameObject.transform.rotation = rotation;
                assoicateObj.TryGetValue(particleSys, out effectObject);
            }
            DoPlayEffect();
            return effectObject;
        }
        //生成特效实体
        public void PlayEffect()
        {
            CreateEffect();
            DoPlayEffect();
        }
    }
}
