/*
 * Draws a trail behind each foot while that foot has no ground contact. It fades and destroys the
 * trail after contact resumes. Every frame, ActiveTrailUpdate spawns a trail or moves it with the
 * foot for each airborne limb. It moves the trail of a grounded limb to that side's inactive list.
 * InactiveTrailUpdate then shortens the lifetime of each inactive trail until it reaches zero and
 * destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureTrail : CreatureComponent
    {
        public GameObject trailPrefab;
        /// <summary>
        /// 对于足迹的偏移
        /// </summary>
        public Vector3 trailOffset = new Vector3(0, -0.072f, 0);
        /// <summary>
        /// 足迹消失速度
        /// </summary>
        public float timeFade = 0.001f;

        #region 运行时数据
        /// <summary>
        /// 左右激活的Trail
        /// </summary>
        [System.NonSerialized]
        public TrailRenderer[] activeTrails;
        /// <summary>
        /// 左右未激活的LIst队列
        /// </summary>
        [System.NonSerialized]
        public List<TrailRenderer>[] inactiveTrailLists;
        #endregion
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_Trail; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // Index 0 is the left limb and index 1 the right limb, matching creature.limbs.
            activeTrails = new TrailRenderer[2];
            inactiveTrailLists = new List<TrailRenderer>[2] { new List<TrailRenderer>(), new List<TrailRenderer>() };
        }

        /// <summary>
        /// Runs on Unity's frame update rather than the tick, so the fade below is per rendered
        /// frame.
        /// </summary>
        private void Update()
        {
            TrailUpdate();
        }

        private void TrailUpdate()
        {
            ActiveTrailUpdate();
            InactiveTrailUpdate();
        }

        private void ActiveTrailUpdate()
        {
            for (int i = 0; i < 2; i++)
            {
                // A trail exists only while the foot's ground checker reports no contact. Landing
                // hands the trail to the fading list.
                if (creature.limbs[i].groundChecker.contactType == GroundCheckerContactType.NONE)
                {
                    // 做TrailFootA出来
                    if (activeTrails[i] == null)
                    {
                        var trail = GameObject.Instantiate(trailPrefab, creature.limbs[i].footRig.transform.position + trailOffset, Quaternion.identity);
                        trail.name = "Trail " + (i == 0 ? "L" : "R");
                        activeTrails[i] = trail.GetComponent<TrailRenderer>();
                    }
                    var pos = creature.limbs[i].footRig.transform.position + trailOffset;
                    activeTrails[i].transform.position = pos;
                }
                else
                {
                    if (activeTrails[i] != null)
                    {
                        // The trail is kept and left to fade rather than destroyed at once, so the
                        // mark stays visible after landing.
                        inactiveTrailLists[i].Add(activeTrails[i]);
                        activeTrails[i] = null;
                    }
                }
            }
        }

        private void InactiveTrailUpdate()
        {
            for (int j = 0; j < 2; ++j)
            {
                for (int i = 0; i < inactiveTrailLists[j].Count; ++i)
                {
                    // Lifetime drops by timeFade each frame and is clamped at zero. With time 1
                    // and timeFade 0.001, a trail lasts about 1000 frames.
                    inactiveTrailLists[j][i].time = Mathf.Max(0.0f, inactiveTrailLists[j][i].time - timeFade);
                    if (inactiveTrailLists[j][i].time <= 0.0f)
                    {
                        GameObject.Destroy(inactiveTrailLists[j][i].gameObject);
                    }
                }
                // Destroyed entries are removed after the loop so indices stay valid while
                // iterating.
                inactiveTrailLists[j].RemoveAll(iT => iT.time <= 0.0f);
            }
        }
    }
}
