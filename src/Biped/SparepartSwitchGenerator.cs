/*
 * Generator variant that releases parts on demand instead of through the saw cycle. Its Tick keeps
 * every anchor topped up to segmentCount locked, respawned parts taken from the dead pool. DoSpawn
 * opens the switch and sends the current anchor's last part toward MoveTargetPoint.
 * SparepartSwitchGeneratorEffect watches the state field set here to play the open and close
 * animations.
 */
using UnityEngine;
using System;

namespace Biped
{
    public class SparepartSwitchGenerator : SparepartGenerator
    {
        public int moveFrame = 40;

        public Transform SpawnPoint;

        public Transform PendingPoint;

        public Transform MoveTargetPoint;


        [NonSerialized]
        public int Seq = 1;

        [NonSerialized]
        public int curMoving = 0;

        public SwitchGeneratorState state;

        /// <summary>
        /// Builds the same anchors and parts as the base Awake, but spawns them at SpawnPoint and
        /// sets up no collision filtering.
        /// </summary>
        public void Awake()
        {
            for (int i = 0; i < this.anchorCount; i++)
            {
                GameObject anchorObj = UnityEngine.Object.Instantiate(this.anchorPrefab, this.transform);
                anchorObj.transform.position = this.transform.position;
                anchorObj.transform.rotation = this.transform.rotation;

                SparepartAnchor anchor = new SparepartAnchor(anchorObj);
                this.anchorList.Add(anchor);
                for (int j = 0; j < this.segmentCount; j++)
                {
                    Component obj = EntitySpawnSystem.CreateEntity(this.sparepartPrefab, SpawnPoint.position, this.transform.rotation);
                    obj.transform.parent = this.transform;
                    var sparepart = obj.GetComponent<Sparepart>();
                    sparepart.rig.isKinematic = true;
                    sparepart.status.autoRespawnTag = false;
                }
            }
        }
        
        /// <summary>
        /// Only the base Init runs, so child parts are linked to this generator and killed.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
        }

        /// <summary>
        /// Replaces the base Tick, so the ASSEMBLE/LOAD/SAW machine and the frame counters never
        /// run here.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (this.gameAuthority)
            {
                // Counts down the frames left in the move started by the last TryDoSpawn.
                if (curMoving > 0) {
                    curMoving--;
                }
                
                for (int i = this.freeSparepartList.Count - 1; i >= 0; i--)
                {
                    if (this.freeSparepartList[i].liveType == EntityLiveType.DEAD)
                    {
                        this.deadSparepartList.Add(this.freeSparepartList[i]);
                        this.freeSparepartList.RemoveAt(i);
                    }
                }

                // supply sparepart for anchor
                for (int i = 0; i < this.anchorCount; i++)
                {
                    // Refills anchors in index order from the end of the dead pool until each
                    // holds segmentCount parts or the pool runs out. With segmentCount 4 and 6
                    // dead parts, anchor 0 missing 4 parts and anchor 1 missing 3 receive 4 and 2.
                    if (this.anchorList[i].sparepartList.Count < this.segmentCount)
                    {
                        for (int j = this.deadSparepartList.Count - 1; j >= 0; j--)
                        {
                            Sparepart spr = this.deadSparepartList[j];
                            spr.rig.position = this.SpawnPoint.position;
                            spr.status.Respawn();
                            spr.Lock();
                            this.anchorList[i].sparepartList.Add(spr);
                            this.deadSparepartList.RemoveAt(j);
                            if (this.anchorList[i].sparepartList.Count >= this.segmentCount)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing if the current anchor is empty. Otherwise its last part starts a
        /// moveFrame-long move to MoveTargetPoint and leaves the anchor, and Seq increments.
        /// </summary>
        public void TryDoSpawn()
        {
            if (this.anchorList[sawAnchorIndex].sparepartList.Count > 0)
            {
                int count = this.anchorList[sawAnchorIndex].sparepartList.Count;
                Sparepart sawingSpr = this.anchorList[sawAnchorIndex].sparepartList[count - 1];
                sawingSpr.StartTargetMove(this.MoveTargetPoint.position, this.moveFrame);
                this.anchorList[sawAnchorIndex].sparepartList.RemoveAt(count - 1);
                
                this.curMoving = moveFrame;

                Seq++;
            }
        }

        /// <summary>
        /// Sets Open even when no part ends up moving. If the current anchor is empty, the index
        /// advances to the next anchor once and tries there.
        /// </summary>
        public void DoSpawn()
        {
            state = SwitchGeneratorState.Open;
            if (this.anchorList[sawAnchorIndex].sparepartList.Count > 0)
            {
                TryDoSpawn();
            }
            else
            {
                this.sawAnchorIndex = (++sawAnchorIndex) % anchorCount;
                TryDoSpawn();
            }
        }

        public void DoClose()
        {
            state = SwitchGeneratorState.Close;
        }

    }
}
