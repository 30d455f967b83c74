/*
 * Links two player creatures with a rope and runs the rope's rules on the server. On the first
 * tick that finds two players, the code records both players, stops collisions between their
 * bodies and the rope segments, and attaches the rope's head and tail to their core rigidbodies.
 * Each later server tick runs a fixed chain of steps. The grounding, movement and attach flags are
 * refreshed first. Those flags pick each player's mode, and the mode sets how much mass scaling
 * the rope-end joint applies. Swing forces are then pushed onto an airborne, moving player whose
 * partner is grounded. Next come death linking, rope disconnect and reconnect, and per-state frame
 * counters, and the swing values are copied into sync fields last. CaptureState sends those sync
 * fields, and on clients RecvState and ApplyState write them back, since clients only run
 * initialization.
 */
using UnityEngine;
namespace Biped {
    /// <summary>
    /// Binds the component to its entity component type and to the SimpleDoubleLeash status type,
    /// the same status type that CaptureState allocates from the snapshot.
    /// </summary>
    [StatusComponentAttribute(EntityComponentType.ECT_SimpleDoubleLeash, StatusType.SimpleDoubleLeash)]
    /// <summary>
    /// 双人索逻辑组件，负责双人绳索的连接与断开、质量缩放补偿、摆动机制、死亡联动以及摆动状态同步等功能。
    /// 该组件挂载于连接两名玩家角色的绳索实体上，并通过绳索端点关节的质量缩放进行重力补偿。
    /// 当两名玩家均处于空中状态时，根据配置决定是否保持协作模式。
    /// 当一方落地而另一方在空中移动时，空中一方以落地一方为支点进行摆动。
    /// </summary>
    public class SimpleDoubleLeash : EntityLogicComponent, INetComponent {
        /// <summary> 绳索实体 </summary>
        [System.NonSerialized]
        public SimpleRope rope;

        /// <summary> 初始化标记 </summary>
        [System.NonSerialized]
        public bool initializeTag = false;

        /// <summary> 空中协作标记 </summary>
        [System.NonSerialized]
        public bool airCooperativeTag = false;

        /// <summary>
        /// 玩家信息
        /// </summary>
        [System.NonSerialized]
        public SimpleDoubleLeashInfo[] infos;

        /// <summary> 组件类型 </summary>
        public override EntityComponentType ComponentType {
            get {
                return EntityComponentType.ECT_SimpleDoubleLeash;
            }
        }

        /// <summary> 双人索状态属性 </summary>
        public SimpleDoubleLeashState state {
            // Reads and writes go through stateHistoryProperty, which starts as DISCONNECT, so the
            // state stays DISCONNECT until initialization sets CONNECT.
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }

        #region 抽象方法
        /// <summary>
        /// 帧更新入口，客户端与服务端使用不同的更新逻辑
        /// </summary>
        /// <param name="tickID">帧标识</param>
        public override void Tick(int tickID) {
            // Only the authority runs the physics steps. A client only initializes, and it gets
            // its swing sync fields from RecvState or ApplyState rather than from its own
            // simulation.
            if(gameAuthority) {
                ServerTick(tickID);
                return;
            }
            ClientTick(tickID);
        }

        /// <summary>
        /// 服务端帧更新逻辑
        /// </summary>
        /// <param name="tickID">帧标识</param>
        private void ServerTick(int tickID) {
            // The order matters. InfoFixedUpdate sets landTag, motionTag and mode, and the mass
            // scale and swing steps that follow read those values in the same tick.
            InitializeFixedUpdate();
            InfoFixedUpdate();
            MassScaleFixedUpdate();
            SwingFixedUpdate();

            // Death linking runs before the connect check, which reads isDead to decide whether to
            // drop the rope.
            StatusFixedUpdate();
            StateFixedUpdate();

            // The frame counters run after any state change in this tick, so they count the state
            // as it stands at the end of the tick.
            TimeFixedUpdate();

            // Runs last so it copies the swing values computed earlier in this same tick.
            SyncFixedUpdate();
        }

        /// <summary>
        /// 客户端帧更新逻辑
        /// </summary>
        /// <param name="tickID">帧标识</param>
        private void ClientTick(int tickID) {
            InitializeFixedUpdate();
        }
        #endregion

        #region FixedUpdate
        /// <summary>
        /// 初始化更新
        /// </summary>
        private void InitializeFixedUpdate() {
            // Until two players are found, initializeTag stays false and this whole search runs
            // again next tick. Every other server step returns early in the meantime.
            if(initializeTag) {
                return;
            }

            // The rope comes from this entity's children. It is dereferenced below for ends and
            // segments, so it must exist.
            rope = this.GetComponentInChildren<SimpleRope>();
            var creatureIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
            int creatureIndex = 0;
            // A fresh array is made on each attempt, so slots filled during a failed attempt with
            // only one player are thrown away.
            infos = new SimpleDoubleLeashInfo[2];
            while(creatureIterator.MoveNext()) {
                var creature = creatureIterator.Current as Creature;
                // Non-player creatures are skipped and do not advance creatureIndex. The first
                // player found takes slot 0 (rope head) and the second takes slot 1 (rope tail).
                if(!creature.IsPlayer) {
                    continue;
                }
                infos[creatureIndex] = new SimpleDoubleLeashInfo();
                infos[creatureIndex].creature = creature;
                // limbIndex equals the slot, and the same index picks this player's entry in
                // rope.ends.
                infos[creatureIndex].limbIndex = creatureIndex;
                infos[creatureIndex].status = creature.creatureStatus;
                infos[creatureIndex].motion = creature.motion;
                infos[creatureIndex].attach = creature.attach;
                infos[creatureIndex].end = rope.ends[creatureIndex];
                creature.core.doubleLeash = this;

                // For every rigidbody under the creature that has a Collider, collisions with
                // every rope segment collider are ignored. Rigidbodies without a collider are
                // skipped.
                var creatureBodyRigs = creature.GetComponentsInChildren<Rigidbody>();
                foreach(var creatureBodyRig in creatureBodyRigs) {
                    foreach(var ropeSegment in rope.segmentList) {
                        Collider creatureBodyRigCol = creatureBodyRig.GetComponent<Collider>();
                        if(creatureBodyRigCol)
                            Physics.IgnoreCollision(creatureBodyRigCol, ropeSegment.col);
                    }
                }

                creatureIndex++;
                // Stops at the second player, so any further players are never examined. The rope
                // pose is reset between the two core rigs before both ends connect.
                if(creatureIndex == 2) {
                    ResetRopeTransform();
                    rope.ConnectHead(infos[0].creature.core.coreRig);
                    rope.ConnectTail(infos[1].creature.core.coreRig);
                    this.state = SimpleDoubleLeashState.CONNECT;
                    initializeTag = true;
                    return;
                }
            }
        }

        /// <summary>
        /// 信息更新
        /// </summary>
        private void InfoFixedUpdate() {
            if(!initializeTag) {
                return;
            }

            // While disconnected the flags and modes are not refreshed, so they keep their last
            // values until the rope reconnects.
            if(this.state == SimpleDoubleLeashState.DISCONNECT) {
                return;
            }

            for(int iIndex = 0; iIndex < 2; iIndex++) {
                // Landed if either limb's contact entry 0 went inactive no more than landFrame
                // ticks ago. For example, with left at 3 and right at 20, the minimum is 3, and 3
                // <= 8 makes landTag true.
                infos[iIndex].landTag = Mathf.Min(infos[iIndex].creature.leftLimb.groundChecker.contactTypeInactiveFrames[0], infos[iIndex].creature.rightLimb.groundChecker.contactTypeInactiveFrames[0]) <= landFrame;
                // Moving if any of body states 0 to 2 was inactive for no more than motionFrame
                // ticks, which means one of them was active recently.
                int motionBodyStateMin = Mathf.Min(infos[iIndex].motion.body.stateInactivateFrames[0], infos[iIndex].motion.body.stateInactivateFrames[1]);
                infos[iIndex].motionTag = Mathf.Min(motionBodyStateMin, infos[iIndex].motion.body.stateInactivateFrames[2]) <= motionFrame;

                // A player counts as attached when either limb's attach state is anything other
                // than NONE.
                infos[iIndex].attachTag = infos[iIndex].creature.leftLimb.attach.state != CreatureLimbAttachState.NONE || infos[iIndex].creature.rightLimb.attach.state != CreatureLimbAttachState.NONE;
                infos[iIndex].stickShiftAccumulationRatio = Mathf.Max(infos[iIndex].motion.leftLimb.inputStickShiftAccumulation, infos[iIndex].motion.rightLimb.inputStickShiftAccumulation);
            }
            // The mode pass runs after the flag loop because each player's mode compares its own
            // flags with the partner's. The flags are checked in priority order: attach, then
            // land, then motion. If only this player has a flag, the mode is PROACTIVE; if only
            // the partner has it, PASSIVE; if both have it, the next flag decides. For example, if
            // A is attached and B is not, A becomes PROACTIVE and B becomes PASSIVE.
            for(int infoIndex = 0; infoIndex < 2; infoIndex++) {
                if(infos[infoIndex].attachTag) {
                    if(infos[1 - infoIndex].attachTag) {
                        infos[infoIndex].mode = SimpleDoubleLeashMode.COOPERATIVE;
                        continue;
                    }
                    infos[infoIndex].mode = SimpleDoubleLeashMode.PROACTIVE;
                    continue;
                }
                if(infos[1 - infoIndex].attachTag) {
                    infos[infoIndex].mode = SimpleDoubleLeashMode.PASSIVE;
                    continue;
                }

                // Both players landed or both not attached fall through to this check. For
                // example, if both are landed and only A is moving, A becomes PROACTIVE and B
                // becomes PASSIVE. If both are landed and neither is moving, both are COOPERATIVE.
                if(infos[infoIndex].landTag) {
                    if(infos[1 - infoIndex].landTag) {
                        if(infos[infoIndex].motionTag) {
                            if(infos[1 - infoIndex].motionTag) {
                                infos[infoIndex].mode = SimpleDoubleLeashMode.COOPERATIVE;
                                continue;
                            }
                            infos[infoIndex].mode = SimpleDoubleLeashMode.PROACTIVE;
                            continue;
                        }
                        if(infos[1 - infoIndex].motionTag) {
                            infos[infoIndex].mode = SimpleDoubleLeashMode.PASSIVE;
                            continue;
                        }
                        infos[infoIndex].mode = SimpleDoubleLeashMode.COOPERATIVE;
                        continue;
                    }
                    infos[infoIndex].mode = SimpleDoubleLeashMode.PROACTIVE;
                    continue;
                }
                if(infos[1 - infoIndex].landTag) {
                    infos[infoIndex].mode = SimpleDoubleLeashMode.PASSIVE;
                    continue;
                }

                // This is the case where both players are airborne. Without airCooperativeTag the
                // roles flip compared with the grounded case: the mover becomes PASSIVE and the
                // still partner becomes PROACTIVE. With the tag set, both become COOPERATIVE.
                if(infos[infoIndex].motionTag) {
                    if(infos[1 - infoIndex].motionTag) {
                        infos[infoIndex].mode = SimpleDoubleLeashMode.COOPERATIVE;
                        continue;
                    }
                    infos[infoIndex].mode = airCooperativeTag ? SimpleDoubleLeashMode.COOPERATIVE : SimpleDoubleLeashMode.PASSIVE;
                    continue;
                }
                if(infos[1 - infoIndex].motionTag) {
                    infos[infoIndex].mode = airCooperativeTag ? SimpleDoubleLeashMode.COOPERATIVE : SimpleDoubleLeashMode.PROACTIVE;
                    continue;
                }

                infos[infoIndex].mode = SimpleDoubleLeashMode.COOPERATIVE;
            }
        }

        /// <summary>
        /// 角色质量缩放重力补偿更新
        /// </summary>
        private void MassScaleFixedUpdate() {
            if(!initializeTag) {
                return;
            }

            if(this.state == SimpleDoubleLeashState.DISCONNECT) {
                return;
            }
            for(int infoIndex = 0; infoIndex < 2; infoIndex++) {
                // The sign makes the head see rope.heightRatio as positive and the tail see it as
                // negative. A negative value then loses inside the Max below, so height only helps
                // one end.
                float sign = infoIndex == 0 ? 1f : -1f;
                float heightRatio = rope.heightRatio * sign;
                // This value is 0 when either of the partner's limbs is in REACH, and 1 otherwise.
                // In PASSIVE mode, 0 forces the target ratio to 0, which gives massScaleMax.
                float motionContinueMinus = (infos[1 - infoIndex].attach.leftLimb.state == CreatureLimbAttachState.REACH || infos[1 - infoIndex].attach.rightLimb.state == CreatureLimbAttachState.REACH) ? 0f : 1f;
                // Both ratios use the difference between the two force directions measured along
                // gravity. For example, if own = -g and other = g, support = clamp(2) = 1 and push
                // = clamp(-2) = 0. Equal directions give 0 for both.
                float supportRatio = Mathf.Clamp01(Vector3.Dot(-infos[infoIndex].creature.gravityForceController.forceDirection + infos[1 - infoIndex].creature.gravityForceController.forceDirection, gravityDirection));
                float pushRatio = Mathf.Clamp01(Vector3.Dot(infos[infoIndex].creature.gravityForceController.forceDirection - infos[1 - infoIndex].creature.gravityForceController.forceDirection, gravityDirection));

                // 绳索真实总长和设计长度的差距
                float ropeExceed = rope.runtimeLength - rope.defaultLength;
                // 绳索每节平均长度
                float segmentLength = ropeExceed / rope.segmentList.Count;
                // 绳索拉伸比
                float massScaleRopeExtendRatio = Mathf.Clamp01((segmentLength - massScaleRopeExtendMin) / (massScaleRopeExtendMax - massScaleRopeExtendMin));
                // 绳索拉伸极限比
                float massScaleRopeExtendLimitRatio = Mathf.Clamp01((segmentLength - massScaleRopeExtendLimitMin) / (massScaleRopeExtendLimitMax - massScaleRopeExtendLimitMin));

                // A ratio of 0 maps to massScaleMax (1) and a ratio of 1 maps to massScaleMin
                // (0.05). A higher ratio therefore means a lower connected mass scale.
                float massScaleTargetRatio = 0f;
                if(infos[infoIndex].mode == SimpleDoubleLeashMode.COOPERATIVE) {
                    // Using the example above with push, support and height all at 0: max(0, 0,
                    // 0.667) = 0.667, then min(1, 0.667, 1) = 0.667, so the target is Lerp(1,
                    // 0.05, 0.667) ≈ 0.37.
                    massScaleTargetRatio = Mathf.Min(Mathf.Min(1f - pushRatio, Mathf.Max(supportRatio, Mathf.Max(heightRatio, 1f - massScaleRopeExtendRatio))), 1f - massScaleRopeExtendLimitRatio);
                } else if(infos[infoIndex].mode == SimpleDoubleLeashMode.PROACTIVE) {
                    // PROACTIVE ignores support, height and moderate stretch. Only the push and
                    // the stretch limit can lower its ratio.
                    massScaleTargetRatio = Mathf.Min(1f - pushRatio, 1f - massScaleRopeExtendLimitRatio);
                } else {
                    massScaleTargetRatio = Mathf.Min(Mathf.Min(motionContinueMinus, Mathf.Max(supportRatio, 1f - massScaleRopeExtendRatio)), 1f - massScaleRopeExtendLimitRatio);
                }
                infos[infoIndex].massScaleTarget = Mathf.Lerp(massScaleMax, massScaleMin, massScaleTargetRatio);
                // The value moves by at most massScaleStep per tick. With the defaults, a step of
                // 1 covers the whole range from 0.05 to 1, so the target is reached in a single
                // tick.
                infos[infoIndex].massScaleRuntime = Mathf.MoveTowards(infos[infoIndex].massScaleRuntime, infos[infoIndex].massScaleTarget, massScaleStep);
                // The result is applied as the connected mass scale on this player's rope-end
                // joint.
                infos[infoIndex].end.joint.connectedMassScale = infos[infoIndex].massScaleRuntime;
            }
        }

        /// <summary>
        /// 角色摆动更新
        /// </summary>
        private void SwingFixedUpdate() {
            if(!initializeTag) {
                return;
            }

            if(this.state == SimpleDoubleLeashState.DISCONNECT) {
                return;
            }
            // A swing needs this player to be airborne while the partner is landed, so at most one
            // player can swing in a tick. The drag velocity stays zero when nobody swings.
            Vector3 dragVelocity = Vector3.zero;
            for(int infoIndex = 0; infoIndex < 2; infoIndex++) {
                if(!infos[infoIndex].landTag && infos[infoIndex].motionTag) {
                    if(infos[1 - infoIndex].landTag) {
                        infos[infoIndex].swingTag = true;

                        // The gap runs from the supporter to the swinger, with its component along
                        // the supporter's force direction removed.
                        infos[infoIndex].swingGap = Vector3.ProjectOnPlane(infos[infoIndex].creature.core.coreRig.position - infos[1 - infoIndex].creature.core.coreRig.position, infos[1 - infoIndex].motion.gravityForceController.forceDirection);
                        infos[infoIndex].swingActorGravityRatio = Mathf.Clamp01(Vector3.Dot(infos[infoIndex].motion.gravityForceController.forceDirection, gravityDirection));
                        infos[infoIndex].swingSupporterGravityRatio = Mathf.Clamp01(Vector3.Dot(infos[1 - infoIndex].motion.gravityForceController.forceDirection, gravityDirection));
                        // This ratio is 0 until the gap reaches defaultLength - swingExtendExtra
                        // and 1 from defaultLength onward. For example, with a length of 2 and an
                        // extra of 0.05, a gap of 1.95 gives 0, 1.975 gives 0.5, and 2 gives 1.
                        infos[infoIndex].swingExtendRatio = Mathf.Clamp01((infos[infoIndex].swingGap.magnitude - rope.defaultLength + swingExtendExtra) / swingExtendExtra);
                        // The gap is offset by swingHeightExtra along gravity and divided by the
                        // rope length. If the gap has no part along gravity and the length is 2,
                        // the ratio is 0.375 / 2 = 0.1875.
                        infos[infoIndex].swingHeightRatio = Mathf.Clamp01(Vector3.Dot((infos[infoIndex].swingGap + gravityDirection * swingHeightExtra) / rope.defaultLength, gravityDirection));

                        // Gives the side of the gap relative to the camera's left. Mathf.Sign
                        // returns 1 for zero, so this value is always 1 or -1.
                        float horizontalSign = Mathf.Sign(Vector3.Dot(infos[infoIndex].swingGap, -infos[infoIndex].creature.motion.cameraConfig.cameras[0].thisCamera.transform.right));

                        Vector3 supporterForceDirection = infos[1 - infoIndex].motion.gravityForceController.forceDirection;
                        // This vector is perpendicular to both the gap and the supporter's force
                        // direction, so it points along the swing arc.
                        Vector3 supporterRightVector = Vector3.Cross(infos[infoIndex].swingGap.normalized, supporterForceDirection).normalized;
                        Vector3 cameraRightVector = -infos[infoIndex].creature.motion.cameraConfig.cameras[0].thisCamera.transform.right;

                        Vector3 swingVelocity = Vector3.ProjectOnPlane(infos[infoIndex].creature.core.coreRig.velocity, supporterForceDirection);
                        Vector3 swingContactVelocity = Vector3.ProjectOnPlane(infos[1 - infoIndex].motion.body.contactVelocity, supporterForceDirection);

                        infos[infoIndex].swingVelocity = swingVelocity;
                        infos[infoIndex].swingContactVelocity = swingContactVelocity;

                        // Picks the input source by body state. A negative state means no input,
                        // states 0 and 1 use that limb's stick vector, and any higher state uses
                        // the body's horizontal acceleration.
                        int swingActorBodyState = (int)infos[infoIndex].motion.body.state;
                        Vector3 swingActorInputHVector = Vector3.zero;
                        if(swingActorBodyState < 0) {
                            swingActorInputHVector = Vector3.zero;
                        } else if(swingActorBodyState < 2) {
                            swingActorInputHVector = infos[infoIndex].motion.limbs[swingActorBodyState].inputStickCamVector;
                        } else {
                            swingActorInputHVector = infos[infoIndex].motion.body.accHVector;
                        }

                        // Re-expresses the swinger's input in the supporter's camera frame: first
                        // undo the swinger's own stick rotation, then apply the supporter's.
                        Vector3 swingCharacterInputHVector = infos[1 - infoIndex].motion.body.inputStickCamRotation * Quaternion.Inverse(infos[infoIndex].motion.body.inputStickCamRotation) * swingActorInputHVector;
                        float tangentSign = Mathf.Sign(Mathf.Max(Vector3.Dot(swingCharacterInputHVector, cameraRightVector * horizontalSign), Vector3.Dot(swingCharacterInputHVector, supporterRightVector * horizontalSign)) * horizontalSign);
                        // For swingInputRatioCutFrame ticks after a tangent sign flip, the input
                        // target is set back to 1. After that, pushing toward the current side
                        // while low (height ratio under 0.2) caps the target at 0.02. The target
                        // only goes back up after another flip.
                        if(TimeCounter.TickID - infos[infoIndex].swingHorizontalSignChangeTick < swingInputRatioCutFrame) {
                            infos[infoIndex].swingInputRatioTarget = 1f;
                        } else if(tangentSign * horizontalSign > 0f && infos[infoIndex].swingHeightRatio < swingInputRatioCutHeightRatioThreshold) {
                            infos[infoIndex].swingInputRatioTarget = Mathf.Min(infos[infoIndex].swingInputRatioTarget, swingInputRatioCut);
                        }
                        // The ratio rises quickly and falls slowly. Dropping from 1 to 0.02 takes
                        // 0.98 / 0.02 = 49 ticks, while rising back takes ceil(0.98 / 0.2) = 5
                        // ticks.
                        infos[infoIndex].swingInputRatio = Mathf.MoveTowards(infos[infoIndex].swingInputRatio, infos[infoIndex].swingInputRatioTarget, infos[infoIndex].swingInputRatioTarget > infos[infoIndex].swingInputRatio ? swingInputRatioIncrementStep : swingInputRatioDecrementStep);
                        // A flip is recorded whenever the product is 0 or less. Because the sign
                        // is reset to 0 when not swinging, the first swing tick always counts as a
                        // flip, which grants full input for the next few ticks.
                        infos[infoIndex].swingHorizontalSignChangeTick = infos[infoIndex].swingHorizontalSign * tangentSign <= 0f ? TimeCounter.TickID : infos[infoIndex].swingHorizontalSignChangeTick;
                        infos[infoIndex].swingHorizontalSign = tangentSign;

                        // The input is projected onto the supporter's plane and normalized. Zero
                        // input gives a zero direction, so no horizontal force is applied.
                        infos[infoIndex].swingHorizontalDirection = Vector3.ProjectOnPlane(swingActorInputHVector, supporterForceDirection).normalized;
                        // 求水平面方向矢量
                        infos[infoIndex].swingHorizontalForce = swingHorizontalForce * infos[infoIndex].swingHorizontalDirection * (1f - infos[infoIndex].swingHeightRatio) * infos[infoIndex].swingInputRatio * infos[infoIndex].swingActorGravityRatio;

                        // The target point lies along the gap direction at defaultLength + 1.6
                        // from the supporter, shifted 0.1 along the supporter's force direction.
                        // The tension below reads swingTangentDirection before it is recomputed
                        // further down, so it uses last tick's direction.
                        infos[infoIndex].swingTangentPositionTarget = infos[1 - infoIndex].creature.core.coreRig.position + infos[infoIndex].swingGap.normalized * (rope.defaultLength + swingStringLengthExtra) + supporterForceDirection * swingStringInwardExtra;
                        infos[infoIndex].swingTangentPositionGap = infos[infoIndex].creature.core.coreRig.position - infos[infoIndex].swingTangentPositionTarget;
                        // 摆动玩家朝切向期望位置方向受到的绳索张紧力
                        Vector3 tensionForce = -infos[infoIndex].swingTangentPositionGap.sqrMagnitude * infos[infoIndex].swingTangentPositionGap.normalized * infos[infoIndex].swingExtendRatio * infos[infoIndex].swingActorGravityRatio * (1f - infos[infoIndex].swingSupporterGravityRatio) * (Vector3.Dot(infos[infoIndex].swingTangentDirection, gravityDirection) > 0f ? 1f : infos[infoIndex].swingHeightRatio) * swingTangentString;
                        // 最小维持力解决低角度维持不够的问题，最大维持力解决高速度带来的飞出问题
                        infos[infoIndex].swingTangentStringForce = tensionForce.normalized * Mathf.Clamp(tensionForce.magnitude, swingTangentStringForceMin, swingTangentStringForceMax);

                        // Uses the same signed comparison as tangentSign to orient the arc
                        // tangent. With no input, the direction is zero.
                        infos[infoIndex].swingTangentDirection = swingCharacterInputHVector != Vector3.zero ? supporterRightVector * Mathf.Sign(Mathf.Max(Vector3.Dot(swingCharacterInputHVector, cameraRightVector * horizontalSign), Vector3.Dot(swingCharacterInputHVector, supporterRightVector * horizontalSign)) * horizontalSign) : Vector3.zero;

                        // The target speed is the supporter's contact velocity plus up to
                        // swingTangentSpeed along the tangent. When the tangent does not point
                        // along gravity, this speed is further scaled by the height ratio.
                        infos[infoIndex].swingTangentVelocityTarget = swingContactVelocity + swingTangentSpeed * infos[infoIndex].swingTangentDirection * infos[infoIndex].swingActorGravityRatio * (1f - infos[infoIndex].swingSupporterGravityRatio) * (Vector3.Dot(infos[infoIndex].swingTangentDirection, gravityDirection) > 0f ? 1f : infos[infoIndex].swingHeightRatio);
                        infos[infoIndex].swingTangentVelocityGap = swingVelocity - infos[infoIndex].swingTangentVelocityTarget;
                        // The damping grows with the square of the velocity error and is capped at
                        // swingTangentDampForceMax. For example, an error of 2 with extend 1,
                        // input 1 and a damper of 2 gives a magnitude of 8.
                        infos[infoIndex].swingTangentDampForce = Vector3.ClampMagnitude(-infos[infoIndex].swingTangentVelocityGap.sqrMagnitude * infos[infoIndex].swingTangentVelocityGap.normalized * infos[infoIndex].swingExtendRatio * infos[infoIndex].swingInputRatio * swingTangentSpeedDamper, swingTangentDampForceMax);
                        // The horizontal, tension and damping forces are summed and applied as a
                        // continuous force to ragdoll group 0 of the swinger.
                        infos[infoIndex].creature.localRagdoll.AddGroupForce(0, infos[infoIndex].swingHorizontalForce + infos[infoIndex].swingTangentStringForce + infos[infoIndex].swingTangentDampForce, ForceMode.Force);

                        // The rope is dragged with the supporter's planar contact velocity while a
                        // swing is active.
                        dragVelocity = swingContactVelocity;
                    } else {
                        // Resets the sign and input ratio, so the next swing starts with a
                        // recorded flip and full input.
                        infos[infoIndex].swingTag = false;
                        infos[infoIndex].swingHorizontalSign = 0;
                        infos[infoIndex].swingInputRatioTarget = 1f;
                        infos[infoIndex].swingInputRatio = 1f;
                    }
                } else {
                    infos[infoIndex].swingTag = false;
                    infos[infoIndex].swingHorizontalSign = 0;
                    infos[infoIndex].swingInputRatioTarget = 1f;
                    infos[infoIndex].swingInputRatio = 1f;
                }



            }
            // This is set on every tick, which clears any drag once no one is swinging.
            rope.SetDragVelocity(dragVelocity);

        }

        /// <summary>
        /// 状态更新，处理一方死亡时另一方联动死亡的逻辑
        /// </summary>
        private void StatusFixedUpdate() {
            if(!initializeTag) {
                return;
            }

            for(int infoIndex = 0; infoIndex < 2; infoIndex++) {
                // Stops at the first dead-and-alive pair and calls Die on the survivor. For
                // example, if A is dead and B is alive, B.Die() is called.
                if(infos[infoIndex].creature.creatureStatus.liveType == EntityLiveType.DEAD && infos[1 - infoIndex].creature.creatureStatus.liveType != EntityLiveType.DEAD) {
                    infos[1 - infoIndex].creature.creatureStatus.Die();
                    return;
                }
            }
        }
        /// <summary>
        /// 状态更新
        /// </summary>
        private void StateFixedUpdate() {
            if(!initializeTag) {
                return;
            }

            // While connected, either player being isDead detaches both rope ends. While
            // disconnected, the rope reconnects only once both players report isAlive.
            if(this.state == SimpleDoubleLeashState.CONNECT) {
                bool deadTag = false;
                for(int infoIndex = 0; infoIndex < 2; infoIndex++) {
                    if(infos[infoIndex].creature.creatureStatus.isDead) {
                        deadTag = true;
                        break;
                    }
                }
                if(deadTag) {
                    rope.DisconnectHead();
                    rope.DisconnectTail();
                    this.state = SimpleDoubleLeashState.DISCONNECT;
                }
            } else {
                bool aliveTag = true;
                for(int infoIndex = 0; infoIndex < 2; infoIndex++) {
                    if(!infos[infoIndex].creature.creatureStatus.isAlive) {
                        aliveTag = false;
                        break;
                    }
                }
                if(aliveTag) {
                    // The rope pose is reset to span the two core rigs before reattaching, just as
                    // in initialization.
                    ResetRopeTransform();
                    rope.ConnectHead(infos[0].creature.core.coreRig);
                    rope.ConnectTail(infos[1].creature.core.coreRig);
                    this.state = SimpleDoubleLeashState.CONNECT;
                }
            }
        }

        /// <summary>
        /// 时间信息更新
        /// </summary>
        private void TimeFixedUpdate() {
            if(!initializeTag) {
                return;
            }

            // The state's integer value is used as the index into both arrays of length 2. For
            // example, after 5 ticks in one state its active count is 5 and its inactive count is
            // 0, while the other state's counts are the reverse.
            for(int index = 0; index < stateInactiveFrames.Length; index++) {
                stateInactiveFrames[index] = (int)state == index ? 0 : stateInactiveFrames[index] + 1;
            }
            for(int index = 0; index < stateActiveFrames.Length; index++) {
                stateActiveFrames[index] = (int)state == index ? stateActiveFrames[index] + 1 : 0;
            }
        }

        /// <summary>
        /// Copies this tick's swing outputs into the sync fields, or zeros when not swinging, so
        /// CaptureState reads stable values.
        /// </summary>
        private void SyncFixedUpdate() {
            if(!initializeTag) {
                return;
            }

            for(int infoIndex = 0; infoIndex < 2; infoIndex++) {
                if(infos[infoIndex].swingTag) {
                    infos[infoIndex].syncSwingTag = true;
                    infos[infoIndex].syncSwingExtendRatio = infos[infoIndex].swingExtendRatio;
                    infos[infoIndex].syncSwingActorGravityRatio = infos[infoIndex].swingActorGravityRatio;
                    infos[infoIndex].syncSwingVelocity = infos[infoIndex].swingVelocity;
                    infos[infoIndex].syncSwingTangentDirection = infos[infoIndex].swingTangentDirection;
                } else {
                    infos[infoIndex].syncSwingTag = false;
                    infos[infoIndex].syncSwingExtendRatio = 0f;
                    infos[infoIndex].syncSwingActorGravityRatio = 0f;
                    infos[infoIndex].syncSwingVelocity = Vector3.zero;
                    infos[infoIndex].syncSwingTangentDirection = Vector3.zero;
                }
            }
        }
        #endregion

        #region Core
        /// <summary>
        /// 重置绳索位姿
        /// </summary>
        public void ResetRopeTransform() {
            // Without a rope nothing happens. The infos array must already hold both players,
            // since both core rigs are read.
            if(!rope) {
                return;
            }
            // Each end sits at its core rig position plus connectCoreRigOffset, transformed by the
            // rig's rotation and scale. By default this is 0.15 along the rig's local -z.
            rope.ResetTransform(infos[0].creature.core.coreRig.position + infos[0].creature.core.coreRig.transform.TransformVector(connectCoreRigOffset), infos[1].creature.core.coreRig.position + infos[1].creature.core.coreRig.transform.TransformVector(connectCoreRigOffset));
        }

        /// <summary>
        /// 设置空中协作模式标记
        /// </summary>
        /// <param name="targetAirCooperativeTag">目标标记</param>
        public void SetAirCooperativeTag(bool targetAirCooperativeTag) {
            // Takes effect at the next InfoFixedUpdate, and only changes the case where both
            // players are airborne with exactly one of them moving.
            airCooperativeTag = targetAirCooperativeTag;
        }
        #endregion

        #region State
        /// <summary>
        /// 捕获状态
        /// </summary>
        /// <param name="frameSnap">快照</param>
        public INetState CaptureState(SnapShot frameSnap) {
            // Before initialization the loop does not run, so the snapshot carries swingIndex -1.
            // Otherwise the first player with a sync swing is written, and a single server tick
            // yields at most one swinger.
            var status = frameSnap.AllocStatus(StatusType.SimpleDoubleLeash) as SimpleDoubleLeashNetState;
            bool hasSwing = false;
            for(int infoIndex = 0; initializeTag && infoIndex < 2; infoIndex++) {
                if(infos[infoIndex].syncSwingTag) {
                    status.swingIndex = infoIndex;
                    status.swingExtendRatio = infos[infoIndex].syncSwingExtendRatio;
                    status.swingActorGravityRatio = infos[infoIndex].syncSwingActorGravityRatio;
                    status.swingVelocity = infos[infoIndex].syncSwingVelocity;
                    status.swingTangentDirection = infos[infoIndex].syncSwingTangentDirection;
                    hasSwing = true;
                    break;
                }
            }
            if(!hasSwing) {
                status.swingIndex = -1;
                status.swingExtendRatio = 0f;
                status.swingActorGravityRatio = 0f;
                status.swingVelocity = Vector3.zero;
                status.swingTangentDirection = Vector3.zero;
            }
            return status;
        }

        /// <summary>
        /// 接收状态
        /// </summary>
        /// <param name="targetNetState">目标状态</param>
        /// <param name="targetRemoteTick">远端帧数</param>
        public override void RecvState(INetState targetNetState, int targetRemoteTick) {
            // A swingIndex of -1, or any value other than 0 or 1, clears both players' sync
            // fields. Before initialization nothing is written.
            var targetStatus = targetNetState as SimpleDoubleLeashNetState;
            for(int infoIndex = 0; initializeTag && infoIndex < 2; infoIndex++) {
                if(targetStatus.swingIndex == infoIndex) {
                    infos[infoIndex].syncSwingTag = true;
                    infos[infoIndex].syncSwingExtendRatio = targetStatus.swingExtendRatio;
                    infos[infoIndex].syncSwingActorGravityRatio = targetStatus.swingActorGravityRatio;
                    infos[infoIndex].syncSwingVelocity = targetStatus.swingVelocity;
                    infos[infoIndex].syncSwingTangentDirection = targetStatus.swingTangentDirection;
                } else {
                    infos[infoIndex].syncSwingTag = false;
                    infos[infoIndex].syncSwingExtendRatio = 0f;
                    infos[infoIndex].syncSwingActorGravityRatio = 0f;
                    infos[infoIndex].syncSwingVelocity = Vector3.zero;
                    infos[infoIndex].syncSwingTangentDirection = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// 应用状态
        /// </summary>
        /// <param name="targetNetState">目标状态</param>
        /// <param name="targetRemoteTick">远端帧数</param>
        public void ApplyState(INetState targetNetState, int targetRemoteTick) {
            // Writes the same fields in the same way as RecvState.
            var targetStatus = targetNetState as SimpleDoubleLeashNetState;
            for(int infoIndex = 0; initializeTag && infoIndex < 2; infoIndex++) {
                if(targetStatus.swingIndex == infoIndex) {
                    infos[infoIndex].syncSwingTag = true;
                    infos[infoIndex].syncSwingExtendRatio = targetStatus.swingExtendRatio;
                    infos[infoIndex].syncSwingActorGravityRatio = targetStatus.swingActorGravityRatio;
                    infos[infoIndex].syncSwingVelocity = targetStatus.swingVelocity;
                    infos[infoIndex].syncSwingTangentDirection = targetStatus.swingTangentDirection;
                } else {
                    infos[infoIndex].syncSwingTag = false;
                    infos[infoIndex].syncSwingExtendRatio = 0f;
                    infos[infoIndex].syncSwingActorGravityRatio = 0f;
                    infos[infoIndex].syncSwingVelocity = Vector3.zero;
                    infos[infoIndex].syncSwingTangentDirection = Vector3.zero;
                }
            }
        }
        #endregion

        #region Config
        /// <summary>
        /// 基础配置
        /// </summary>
        [System.NonSerialized, Header("Basic")]
        public Vector3 connectCoreRigOffset = new Vector3(0f, 0f, -0.15f);

        /// <summary>
        /// 质量缩放补偿
        /// </summary>
        [System.NonSerialized, Header("Mass Scale")]
        public float massScaleMax = 1f;
        /// <summary>
        /// massScaleMin is the connected mass scale at target ratio 1, and massScaleMax is the
        /// scale at ratio 0.
        /// </summary>
        [System.NonSerialized]
        public float massScaleMin = 0.05f;
        [System.NonSerialized]
        public float massScaleStep = 1f;
        /// <summary>
        /// The per-segment stretch range that ramps the extend ratio from 0 to 1.
        /// </summary>
        [System.NonSerialized]
        public float massScaleRopeExtendMin = 0.005f;
        [System.NonSerialized]
        public float massScaleRopeExtendMax = 0.05f;
        /// <summary>
        /// A wider per-segment stretch range whose ratio caps every mode's target.
        /// </summary>
        [System.NonSerialized]
        public float massScaleRopeExtendLimitMin = 0.1f;
        [System.NonSerialized]
        public float massScaleRopeExtendLimitMax = 0.5f;

        /// <summary>
        /// 摆动配置
        /// </summary>
        [Header("Swing")]
        public float swingHorizontalForce = 4f;
        /// <summary>
        /// swingHorizontalForce, swingTangentString and swingTangentSpeedDamper carry no
        /// NonSerialized attribute. Unity therefore serializes them, and values set on the object
        /// replace these initializers, while the other tuning fields always keep their code values.
        /// </summary>
        public float swingTangentString = 2f;
        public float swingTangentSpeedDamper = 2f;
        [System.NonSerialized]
        public float swingExtendExtra = 0.05f;
        [System.NonSerialized]
        public float swingHeightExtra = 0.375f;
        [System.NonSerialized]
        public float swingStringLengthExtra = 1.6f;
        [System.NonSerialized]
        public float swingStringInwardExtra = 0.1f;
        [System.NonSerialized]
        public float swingInputRatioIncrementStep = 0.2f;
        [System.NonSerialized]
        public float swingInputRatioDecrementStep = 0.02f;
        [System.NonSerialized]
        public float swingInputRatioCut = 0.02f;
        /// <summary>
        /// A float compared against integer tick differences, so a value of 8 means a window of
        /// fewer than 8 ticks.
        /// </summary>
        [System.NonSerialized]
        public float swingInputRatioCutFrame = 8f;
        [System.NonSerialized]
        public float swingInputRatioCutHeightRatioThreshold = 0.2f;
        [System.NonSerialized]
        public float swingTangentSpeed = 18f;
        /// <summary>
        /// The tension force is always clamped to between 12 and 36 in magnitude, so even a tiny
        /// position gap still produces at least the minimum force.
        /// </summary>
        [System.NonSerialized]
        public float swingTangentStringForceMin = 12f;
        [System.NonSerialized]
        public float swingTangentStringForceMax = 36f;
        [System.NonSerialized]
        public float swingTangentDampForceMax = 32f;

        #endregion

        #region Frame        
        /// <summary>
        /// 帧数配置
        /// </summary>
        [System.NonSerialized, Header("Frame")]
        public int landFrame = 8;
        /// <summary>
        /// The recency window, in ticks, that InfoFixedUpdate uses for motionTag.
        /// </summary>
        [System.NonSerialized]
        public int motionFrame = 8;
        #endregion

        #region Direction
        /// <summary>
        /// 方向配置
        /// </summary>
        [System.NonSerialized]
        public Vector3 gravityDirection = Physics.gravity.normalized;
        #endregion

        #region HistoryProperty
        /// <summary> 状态历史属性 </summary>
        public HistoryProperty<SimpleDoubleLeashState> stateHistoryProperty = new HistoryProperty<SimpleDoubleLeashState>(3, SimpleDoubleLeashState.DISCONNECT);

        #endregion

        #region TimeProperty
        /// <summary>
        /// 时间属性
        /// </summary>
        [System.NonSerialized]
        public int[] stateActiveFrames = new int[2];
        /// <summary>
        /// Both arrays hold one counter per state value and are updated only by TimeFixedUpdate
        /// after initialization.
        /// </summary>
        [System.NonSerialized]
        public int[] stateInactiveFrames = new int[2];

        #endregion
    }
}
