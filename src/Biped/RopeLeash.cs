/*
 * Simulates a rope of jointed rigidbody nodes tying two player creatures together, and pushes the
 * creatures when the rope stretches. Each Tick first pairs the rope with two players through
 * AssignCreature, keeping A as the higher one, pins the head and tail nodes to their core bodies,
 * and then measures stretch by resizing the node capsules in CapsuleFixedUpdate. ForceDirUpdate
 * turns the node chain into pull directions that are smoothed through short histories.
 * ForceAddUpdate then picks a Leash_* handler from the two creatures' locations to apply those
 * directions. Every node also gets a constant downward force each tick, and respawn calls pass
 * through to each node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



namespace Biped
{
    public class RopeLeash : EntityComponent
    {

        [ReadOnly]
        public CreatureStatus creatureStatusA;
        [ReadOnly]
        public CreatureStatus creatureStatusB;

        [ReadOnly]
        public Creature creatureA;
        [ReadOnly]
        public Creature creatureB;

        [ReadOnly]
        public Transform creatureCoreA;
        [ReadOnly]
        public Transform creatureCoreB;

        [ReadOnly]
        public RagdollPart corePartA;
        [ReadOnly]
        public RagdollPart corePartB;

        public LeashNode[] nodeList;

        public float nodeMass = 0.25f;

        public float connectMassScale = 1.0f;
        [ReadOnly]
        public float standLength;
        public float LeashLength;

        /// <summary>
        /// Recent LeashLength values; ForceAddUpdate compares their average, not the latest value,
        /// against forceLength.
        /// </summary>
        HistoryProperty<float> leashLengthHistory = new HistoryProperty<float>(3, 0);

        [NonSerialized]
        [Header("Capsule")]
        public float capsuleCenter;
        [NonSerialized]
        public float capsuleRadius = 0.2f;

        [NonSerialized]
        public float capsuleHeight = 0.7f;
        /// <summary>
        /// Per-node distance between a joint's two anchors along the node's up axis, divided by
        /// this object's localScale.y; entries for nodes without a Normal joint stay at 0.
        /// </summary>
        [ReadOnly]
        public float[] segmentGapList;

        public LeashNode head;
        public LeashNode tail;

        /// <summary>
        /// Recent head and tail pull directions, blended with decaying weights by HeadForceDir and
        /// TailForceDir.
        /// </summary>
        HistoryProperty<Vector3> headForceDir = new HistoryProperty<Vector3>(5, Vector3.zero);
        HistoryProperty<Vector3> tailForceDir = new HistoryProperty<Vector3>(5, Vector3.zero);
        public float historyPrevfactor = 0.9f;

        public CheckPointArea respawnArea;

        [ReadOnly]
        public Vector3 dirA;
        [ReadOnly]
        public Vector3 dirB;


        [ReadOnly]
        public bool isALeave;
        [ReadOnly]
        public bool isBLeave;

        [ReadOnly]
        public float ALineSpeed;
        [ReadOnly]
        public float BLineSpeed;

        [ReadOnly]
        public float heightGap;

        /// <summary>
        /// NonSerialized, so this and the other NonSerialized tuning values start from these
        /// initializers rather than from saved scene data.
        /// </summary>
        [NonSerialized]
        public float symmetry_froce_factor = 4f;

        [NonSerialized]
        public float gravity_balance_angle = 25.0f;

        [NonSerialized]
        public float gravity_balance_factor = 5.0f;

        [NonSerialized]
        public float nodefake_gravity = 1.0f;

        public void Awake()
        {
            segmentGapList = new float[nodeList.Length];
            for (int i = 0; i < nodeList.Length; ++i)
            {
                nodeList[i].nodeRig.mass = nodeMass;
                // standLength adds twice the starting collider height of every jointed node,
                // whatever its type, and is the rest length that CapsuleFixedUpdate subtracts.
                if (nodeList[i].nodeJoint)
                {
                    standLength += nodeList[i].nodeCollider.height * 2;
                }
            }
        }

        #region Binding
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_LeashRope;
            }
        }

        /// <summary>
        /// Stretches each Normal jointed node's capsule to cover half the gap between its joint
        /// anchors, and sums the doubled heights into LeashLength minus standLength, so the result
        /// is the extension beyond rest.
        /// </summary>
        void CapsuleFixedUpdate()
        {
            LeashLength = 0f;
            for (int i = 0; i < nodeList.Length; ++i)
            {
                if (nodeList[i].nodeJoint && nodeList[i].type == NodeType.Normal)
                {
                    var anchor = nodeList[i].nodeJoint.connectedBody.transform.TransformPoint(nodeList[i].nodeJoint.connectedAnchor);
                    var self = nodeList[i].nodeRig.transform.TransformPoint(nodeList[i].nodeJoint.anchor);
                    segmentGapList[i] = Vector3.Dot(anchor - self, nodeList[i].nodeRig.transform.up) / transform.localScale.y;
                    // The capsule grows by half the gap but never below one diameter: with
                    // capsuleHeight 0.7 and radius 0.2, a gap of 0.2 gives 0.8, and a gap of -1.0
                    // gives 0.2, clamped to 0.4.
                    var tmpHeight = Mathf.Max(capsuleHeight + segmentGapList[i] / 2, capsuleRadius * 2);
                    // Shifting the center by half the growth keeps the capsule's lower end at
                    // capsuleCenter - capsuleHeight / 2, so the capsule extends only upward along
                    // the node.
                    var tmpCenter = capsuleCenter + 0.5f * (tmpHeight - capsuleHeight);
                    nodeList[i].nodeCollider.center = new Vector3(0, tmpCenter, 0);
                    nodeList[i].nodeCollider.height = tmpHeight;

                    LeashLength += nodeList[i].nodeCollider.height * 2;
                }
            }
            LeashLength -= standLength;

            leashLengthHistory.Value = LeashLength;
        }

        /// <summary>
        /// Compares by reference with the bodies that head and tail were connected to in
        /// AssignCreature.
        /// </summary>
        public bool isConnected(Rigidbody body)
        {
            return head.attachRig == body || tail.attachRig == body;
        }

        public void SaveRespawnPoint()
        {
            for (int i = 0; i < nodeList.Length; ++i)
            {
                // Stores the transform pose that LeashNode.BeforeRespawn and DoRespawn restore
                // later; the log prints the rigidbody pose instead.
                nodeList[i].respawnPos = nodeList[i].transform.position;
                nodeList[i].respawnRot = nodeList[i].transform.rotation;
                Logger.LogInfo("Save LeashNodeRespawn Point " + i + " "
                    + nodeList[i].nodeRig.position.ToString() + " rot" +
                    nodeList[i].nodeRig.rotation.ToString());
            }
        }

        public void OnDie()
        {
            for (int i = 0; i < nodeList.Length; ++i)
            {
                nodeList[i].OnDie();
            }
        }

        public void BeforeRespawn()
        {
            for (int i = 0; i < nodeList.Length; ++i)
            {
                nodeList[i].BeforeRespawn();
            }
        }

        public void DoRespawn()
        {
            Logger.LogInfo("Leash Respawn" + TimeCounter.LastTick);
            for (int i = 0; i < nodeList.Length; ++i)
            {
                nodeList[i].DoRespawn();
            }
        }

        #endregion

        #region FixedUpdate
        public bool AssignCreature()
        {
            // Searching runs only until both cores are found; a creature whose CoreBody is missing
            // stays assigned and its CoreBody is looked up again next tick.
            if (creatureCoreA == null || creatureCoreB == null)
            {
                var iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
                while (iter.MoveNext())
                {
                    var tmp = iter.Current as Creature;
                    if (tmp.IsPlayer)
                    {
                        // A player fills slot A when A is empty or is this same creature still
                        // lacking a core; otherwise it may fill slot B, but never with the
                        // creature already in A.
                        if (!creatureA || (tmp == creatureA && !creatureCoreA))
                        {
                            creatureA = tmp;
                            corePartA = tmp.localRagdoll.GetPart("CoreBody");
                            if (corePartA != null)
                            {
                                creatureCoreA = corePartA.transform;
                            }
                            creatureStatusA = tmp.GetComponent<CreatureStatus>();
                        }
                        else if ((!creatureB || (tmp == creatureB && !creatureCoreB)) && tmp != creatureA)
                        {
                            creatureB = tmp;
                            corePartB = tmp.localRagdoll.GetPart("CoreBody");
                            if (corePartB != null)
                            {
                                creatureCoreB = corePartB.transform;
                            }
                            creatureStatusB = tmp.GetComponent<CreatureStatus>();

                        }
                    }

                    // Head goes to A's core and tail to B's once, when both cores are first known;
                    // later calls skip the whole search.
                    if (creatureCoreA && creatureCoreB)
                    {
                        head.ConnectToPart(corePartA, connectMassScale);
                        tail.ConnectToPart(corePartB, connectMassScale);
                        break;
                    }
                }
            }

            // Keeps A as the creature with the higher core, so heightGap, computed later in the
            // same tick, is not negative. head and tail stay on their original bodies; GetForceDir
            // matches by rigidbody, so dirA and dirB still follow the swapped labels.
            if (creatureCoreA && creatureCoreB && corePartA.rigidbody.position.y < corePartB.rigidbody.position.y)
            {
                var tmp = creatureA;
                creatureA = creatureB;
                creatureB = tmp;

                var tmp2 = corePartA;
                corePartA = corePartB;
                corePartB = tmp2;

                creatureCoreA = corePartA.transform;
                creatureCoreB = corePartB.transform;

                creatureStatusA = creatureA.GetComponent<CreatureStatus>();
                creatureStatusB = creatureB.GetComponent<CreatureStatus>();
            }

            return creatureCoreA && creatureCoreB;
        }

        public override void Tick(int tickID)
        {
            
            // Until both creatures have cores, only the fake gravity below runs. Order matters
            // here: nodes are pinned before the capsules are measured, and LeashLength is
            // recomputed before it is tested.
            if (AssignCreature())
            {
                head.AttachUpdate();
                tail.AttachUpdate();

                CapsuleFixedUpdate();

                // A slack rope pushes zero vectors into the direction histories, so the blended
                // directions fade out instead of freezing at their last value.
                if(forceLength < LeashLength)
                {
                    ForceDirUpdate();
                }
                else
                {
                    headForceDir.Value = Vector3.zero;
                    tailForceDir.Value = Vector3.zero;
                }

                ForceAddUpdate();
            }

            for (int i = 0; i < nodeList.Length; ++i)
            {
                // Applied to every node each tick, even when no creatures are bound: with nodeMass
                // 0.25 and nodefake_gravity 1, that is 0.25 downward per node.
                nodeList[i].nodeRig.AddForce(Vector3.down * nodeList[i].nodeRig.mass * nodefake_gravity);
            }

        }

        public Vector3 HeadForceDir
        {
            get
            {
                // Weights entry PrevValue(i) by historyPrevfactor to the power i + 1, so with 0.9
                // the weights are 0.9, 0.81, 0.729 and so on, then normalizes; an all-zero history
                // yields a zero vector.
                Vector3 dir = Vector3.zero;
                float factor = historyPrevfactor;
                for (int i = 0; i < headForceDir.Count; ++i)
                {
                    dir += headForceDir.PrevValue(i) * factor;
                    factor *= historyPrevfactor;
                }

                return dir.normalized;
            }
        }

        public Vector3 TailForceDir
        {
            get
            {
                // Same decaying blend as HeadForceDir, applied to the tail history.
                Vector3 dir = Vector3.zero;
                float factor = historyPrevfactor;
                for (int i = 0; i < tailForceDir.Count; ++i)
                {
                    dir += tailForceDir.PrevValue(i) * factor;
                    factor *= historyPrevfactor;
                }

                return dir.normalized;
            }
        }

        public float nodePrevFactor = 0.9f;
        List<Vector3> tmpVect = new List<Vector3>();
        /// <summary>
        /// Builds unit segment directions running from the head's attach point through each node to
        /// the tail's attach point, nodeList.Length + 1 of them. It then walks them from each end
        /// to find the direction the rope leads away from that end.
        /// </summary>
        public void ForceDirUpdate()
        {
            tmpVect.Clear();

            var headStart = head.nodeRig.position - head.GetAttachPoint();
            tmpVect.Add(headStart.normalized);

            for (int i = 1; i < nodeList.Length; ++i)
            {
                tmpVect.Add((nodeList[i].nodeRig.position - nodeList[i - 1].nodeRig.position).normalized);
            }

            var tailStart = tail.GetAttachPoint() - tail.nodeRig.position;
            tmpVect.Add(tailStart.normalized);

            var HeadResult = Vector3.zero;
            var TailResult = Vector3.zero;

            float tmpnodePrevFactor = nodePrevFactor;
            for (int i = 0; i < tmpVect.Count; ++i)
            {
                // fixV scales each segment by how far its bend from the previous segment is from
                // 90 degrees: a bend of 0 or 180 gives 1, 60 gives 0.333, and 90 gives 0, which
                // also zeroes the running weight.
                float fixV = 1f;

                if (i > 0)
                {
                    var tmpAngel = Vector3.Angle(tmpVect[i - 1], tmpVect[i]);
                    fixV = Mathf.Abs(90f - tmpAngel) / 90f;
                }
                HeadResult += tmpVect[i] * tmpnodePrevFactor * fixV;
                // The weight shrinks by nodePrevFactor and fixV at each step; on a straight rope
                // with 0.9 it runs 0.9, 0.81 and so on, and the walk stops after 21 segments,
                // while a 90-degree bend stops it at once.
                tmpnodePrevFactor = tmpnodePrevFactor * nodePrevFactor * fixV;

                if (tmpnodePrevFactor < 0.1f)
                {
                    break;
                }

            }

            headForceDir.Value = HeadResult.normalized;

            tmpnodePrevFactor = nodePrevFactor;
            for (int i = tmpVect.Count - 1; i >= 0; --i)
            {
                float fixV = 1f;
                if (i < tmpVect.Count - 1)
                {
                    var tmpAngel = Vector3.Angle(tmpVect[i + 1], tmpVect[i]);
                    fixV = Mathf.Abs(90f - tmpAngel) / 90f;
                }

                // Segments are negated so the tail result points from the tail's attach point into
                // the rope, mirroring the head result.
                TailResult += -tmpVect[i] * tmpnodePrevFactor * fixV;


                tmpnodePrevFactor = tmpnodePrevFactor * nodePrevFactor * fixV;
                if (tmpnodePrevFactor < 0.1f)
                {
                    break;
                }
            }
            tailForceDir.Value = TailResult.normalized;
        }

        /// <summary>
        /// Returns the blended direction for whichever end is attached to rig, and zero for any
        /// other body.
        /// </summary>
        Vector3 GetForceDir(Rigidbody rig)
        {
            if (rig == head.attachRig)
            {
                return HeadForceDir;
            }
            else if (rig == tail.attachRig)
            {
                return TailForceDir;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Rope extension beyond rest, in the same units as LeashLength, above which directions are
        /// computed and forces applied.
        /// </summary>
        public float forceLength = 0.05f;

        public float wall_air_force_factor = 5f;

        public float wall_air_gravity_factor =10.0f;

        public float land_air_simple_factor = 10.0f;

        public float land_air_push_gap_min = 0.3f;
        public float land_air_push_gap_max = 1.5f;
        public float land_air_rush_push_factor = 3.0f;

        public float air_gravity_factor = 10.0f;

        /// <summary>
        /// Refreshes the per-tick inputs that every handler reads; it runs on each ForceAddUpdate
        /// call, even when the rope is too slack for any force.
        /// </summary>
        private void RuntimeUpdate()
        {
            dirA = GetForceDir(corePartA.rigidbody);
            dirB = GetForceDir(corePartB.rigidbody);

            // A creature counts as leaving when its input points more than 90 degrees away from
            // its pull direction, or when it moves faster than 0.05 at more than 90 degrees from
            // that direction.
            isALeave = Vector3.Angle(dirA, creatureA.InputDir()) > 90.0f
             || (Vector3.Angle(corePartA.rigidbody.velocity, dirA) > 90.0f && corePartA.rigidbody.velocity.magnitude > 0.05f);
            isBLeave = Vector3.Angle(dirB, creatureB.InputDir()) > 90.0f
                || (Vector3.Angle(corePartB.rigidbody.velocity, dirB) > 90.0f && corePartB.rigidbody.velocity.magnitude > 0.05f);

            // Speed along the pull direction, unsigned, so moving toward the rope or away from it
            // gives the same value.
            ALineSpeed = Vector3.Project(corePartA.rigidbody.velocity, dirA).magnitude;
            BLineSpeed = Vector3.Project(corePartB.rigidbody.velocity, dirB).magnitude;

            heightGap = corePartA.rigidbody.position.y - corePartB.rigidbody.position.y;
        }

        private void ForceAddUpdate()
        {
            float cur_average_length = 0.0f;
            for (int i = 0; i < leashLengthHistory.Count; i++)
            {
                cur_average_length += leashLengthHistory.IndexV(i);
            }

            RuntimeUpdate();
            // Example: a history of 0.1, 0.2 and 0.3 averages 0.2, which is above the default
            // 0.05, so forces apply. An AIR/AIR pair, and any pair not listed here, gets no force.
            if (cur_average_length / leashLengthHistory.Count > forceLength)
            {
                if (creatureStatusA.location == creatureStatusB.location)
                {
                    if (creatureStatusA.location == LocationStatus.LAND)
                    {
                        Leash_LandLand();

                    }
                    else if (creatureStatusA.location == LocationStatus.WALL)
                    {
                        Leash_WallWall();
                    }
                }
                else
                {
                    // When A is in the air, it takes the same handler whatever B's location is.
                    if (creatureStatusA.location == LocationStatus.AIR)
                    {
                        Leash_AirLand_AirWall();
                    }
                    else if (creatureStatusA.location == LocationStatus.WALL && creatureStatusB.location == LocationStatus.AIR)
                    {
                        Leash_WallAir();
                    }
                    else if (creatureStatusA.location == LocationStatus.WALL && creatureStatusB.location == LocationStatus.LAND)
                    {
                        Leash_WallLand();
                    }
                    else if (creatureStatusA.location == LocationStatus.LAND && creatureStatusB.location == LocationStatus.WALL)
                    {
                        Leash_LandWall();
                    }
                    else if (creatureStatusA.location == LocationStatus.LAND && creatureStatusB.location == LocationStatus.AIR)
                    {
                        Leash_LandAIR();
                    }
                }
            }
        }

        /// <summary>
        /// When both creatures leave, only the slower of the two by line speed is pulled toward the
        /// rope, and neither is pulled on a tie; with totalMass 60 and factor 4, the magnitude is
        /// 240. B also gets gravity_balance whenever A is leaving.
        /// </summary>
        void Leash_LandLand()
        {
            if (isALeave && isBLeave)
            {
                if (ALineSpeed > BLineSpeed)
                {
                    creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                }
                else if (BLineSpeed > ALineSpeed)
                {
                    creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
                }
                gravity_balance(dirB, creatureB, gravity_balance_factor);
            }
            else if (isALeave)
            {
                creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                gravity_balance(dirB, creatureB, gravity_balance_factor);
            }
            else if (isBLeave)
            {
                creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
            }
        }

        /// <summary>
        /// Same pull choice as Leash_LandLand: the slower creature when both leave, otherwise the
        /// one that is not leaving.
        /// </summary>
        void Leash_WallWall()
        {
            if (isALeave && isBLeave)
            {
                if (ALineSpeed > BLineSpeed)
                {
                    creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                }
                else if (BLineSpeed > ALineSpeed)
                {
                    creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
                }

                if (Vector3.Angle(dirB, Vector3.up) < gravity_balance_angle
                   && creatureStatusB.location == LocationStatus.LAND)
                {

                    creatureB.AddAccForce(Vector3.up, creatureB.localRagdoll.totalMass * gravity_balance_factor);
                }
            }
            else if (isALeave)
            {
                creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                if (Vector3.Angle(dirB, Vector3.up) < gravity_balance_angle
                    && creatureStatusB.location == LocationStatus.LAND)
                {
                    creatureB.AddAccForce(Vector3.up, creatureB.localRagdoll.totalMass * gravity_balance_factor);
                }
            }
            else if (isBLeave)
            {
                creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
            }
        }

        /// <summary>
        /// The two checks are independent, so when both creatures are leaving, A is pulled twice in
        /// the same tick.
        /// </summary>
        void Leash_AirLand_AirWall()
        {
            if (isBLeave)
            {
                creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
            }

            if (isALeave)
            {
                creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
            }
        }

        /// <summary>
        /// A on the wall is lifted by the rope's total node weight, for example 0.25 × 10 nodes × 1
        /// = 2.5. B, in the air, gets gravity_balance and, if A is leaving, a pull using
        /// wall_air_force_factor.
        /// </summary>
        void Leash_WallAir()
        {
            gravity_balance(dirB, creatureB, wall_air_gravity_factor);
            float magnitude = nodeMass * nodeList.Length * nodefake_gravity;
            creatureA.AddAccForce(Vector3.up, magnitude);
            if (isALeave)
            {
                creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * wall_air_force_factor);
            }
        }

        void Leash_WallLand()
        {
            if (isALeave && isBLeave)
            {
                if (ALineSpeed > BLineSpeed)
                {
                    creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                }
                else if (BLineSpeed > ALineSpeed)
                {
                    creatureA.AddAccForce(dirA, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                }

                // Unlike gravity_balance, this lift is not scaled by the sine of the angle: any
                // dirB within gravity_balance_angle of up gives the full totalMass ×
                // gravity_balance_factor.
                if (Vector3.Angle(dirB, Vector3.up) < gravity_balance_angle)
                {
                    creatureB.AddAccForce(Vector3.up, creatureB.localRagdoll.totalMass * gravity_balance_factor);
                }
            }
            else if (isALeave)
            {
                creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                if (Vector3.Angle(dirB, Vector3.up) < gravity_balance_angle)
                {
                    creatureB.AddAccForce(Vector3.up, creatureB.localRagdoll.totalMass * gravity_balance_factor);
                }
            }
            else if (isBLeave)
            {
                creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
            }
        }


        /// <summary>
        /// Applies pulls only, with no upward balance force for B.
        /// </summary>
        void Leash_LandWall()
        {
            if (isALeave && isBLeave)
            {
                if (ALineSpeed > BLineSpeed)
                {
                    creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                }
                else if (BLineSpeed > ALineSpeed)
                {
                    creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
                }
            }
            else
            {
                if (isALeave)
                {
                    creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * symmetry_froce_factor);
                }
                else if (isBLeave)
                {
                    creatureA.AddAccForce(dirA, creatureA.localRagdoll.totalMass * symmetry_froce_factor);
                }
            }
        }

        /// <summary>
        /// Reads dirB whatever dir is passed in. Mathf.Sin takes radians, so 90 − angle is
        /// converted from degrees first.
        /// </summary>
        void gravity_balance(Vector3 dir, Creature creature, float factor)
        {
            // Example: a dirB 10 degrees from up gives sin(80°) ≈ 0.985, so with totalMass 60 and
            // factor 5 the lift is about 295; at 25 degrees or more, no force is added.
            float angle = Vector3.Angle(dirB, Vector3.up);

            if (angle < gravity_balance_angle)
            {
                creature.AddAccForce(Vector3.up, creature.localRagdoll.totalMass
                * factor * Mathf.Sin((90 - angle) * Mathf.Deg2Rad));
                   
            }
        }

        void Leash_LandAIR()
        {
            gravity_balance(dirB, creatureB, air_gravity_factor);

            // Both gap bounds are exclusive. Example: heightGap 1.0, A leaving, B not, BLineSpeed
            // 1 and ALineSpeed 0.8 gives 1 < 1.6, so B gets the rush push and then the simple pull
            // below as well.
            if (heightGap > land_air_push_gap_min && land_air_push_gap_max > heightGap
                && isALeave && !isBLeave)
            {
                if(BLineSpeed < 2 * ALineSpeed || corePartB.rigidbody.velocity.y<0.5f)
                {
                    creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * land_air_rush_push_factor);
                }
            }

            if (isALeave)
            {
                creatureB.AddAccForce(dirB, creatureB.localRagdoll.totalMass * land_air_simple_factor);
            }

        }
        #endregion
    }
}
