/*
 * Detects when a biped creature's leg swings, body bumps or releases of a held rail strike other
 * colliders, and turns those strikes into knock-back impulses, stuns and effect events. Tick runs
 * the pipeline only on the instance with gameAuthority, in a fixed order: it expires old records,
 * then detects hits from contacts stored in CollisionCollector components. It then passes new hits
 * to the CreatureHitReceiver on each side, applies impulses, picks particle and NPC-sound events
 * under cooldowns, and publishes them to the sync fields. Every step works on the shared
 * CreatureBodyHit, and the detectors share one scratch collector list, so each clears it first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class CreatureHit : CreatureComponent
    {
        #region Component

        public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_Hit; } }

        public CreatureInput input { get { return creature.input; } }

        public CreatureRagdoll ragdoll { get { return creature.ragdoll; } }

        public CreatureSkeleton skeleton { get { return creature.skeleton; } }

        public CreatureStatus status { get { return creature.creatureStatus; } }

        public CreatureGoodMotion goodMotion { get { return creature.motion; } }

        public CreatureGoodAttach attach { get { return creature.attach; } }

        public ForceController gravityForceController { get { return creature.gravityForceController; } }

        /// <summary>
        /// Set in Init; a hit whose sender receiver is this one gets no reversed copy.
        /// </summary>
        [System.NonSerialized]
        public CreatureHitReceiver hitReceiver;

        /// <summary>
        /// Created in Init and read by CreatureHitEffect through its sync fields; Tick dereferences
        /// it, so Init has to run first.
        /// </summary>
        [System.NonSerialized]
        public CreatureBodyHit body;

        #endregion

        #region General

        public override void Init(EntityID id, int tickID)
		{
			// MonoBehavior
			base.Init(id, tickID);

			// Component
			hitReceiver = GetComponent<CreatureHitReceiver>();

            body = new CreatureBodyHit(this);
        }

        #endregion

        #region Tick

        public override void Tick(int tickID)
        {
            // Without gameAuthority the tick does nothing here.
            if(gameAuthority)
            {
                ServerTick();
            }
        }

        #endregion

        #region Server

        /// <summary>
        /// 服务器Tick，实现逻辑移到这，避免给逻辑方法增加条件
        /// </summary>
        /// 
        private void ServerTick()
        {
            HitFixedUpdate();
        }

        private void HitFixedUpdate()
        {
            // The order matters: preprocessing expires old hits and refreshes the ignore list
            // before detection; the three detectors stamp hits with the current tick and share the
            // duplicate check, so a collider pair found as a swing is not added again as a bump;
            // receivers and impulses act only on current-tick hits; effect picks run after
            // detection so a new hit can be chosen the same tick; syncing comes last to publish
            // them.
            HitPreprocessFixedUpdate();
            HitSwingFixedUpdate();
            HitBumpFixedUpdate();
            HitThrowFixedUpdate();
            HitReceiverFixedUpdate();
            HitImpulseFixedUpdate();
            HitParticleFixedUpdate();
            HitNPCFixedUpdate();
            HitSyncFixedUpdate();
        }

        /// <summary>
        /// 碰撞预处理FixedUpdate
        /// </summary>
        private void HitPreprocessFixedUpdate()
        {
            // 移除上一帧存储在忽略列表中的攻击
            for (int i = body.blowIgnoreRigList.Count - 1; i >= 5; i--)
            {
                // Keeps only the first five entries, dropping the rail rigidbodies appended last
                // tick; e.g. with eight entries, indices 7, 6 and 5 are removed.
                body.blowIgnoreRigList.RemoveAt(i);
            }

            // 抓取栏杆的情况下，栏杆存储在忽略列表中
            for (int i = 0; i < 2; i++)
            {
                CreatureLimbGoodMotion cLGM = goodMotion.limbs[i];
                // While either limb is attached, its rail rigidbodies are added so
                // CheckCollisionInfoValidity rejects contacts with them.
                if (cLGM.attach.state != CreatureLimbAttachState.NONE)
                {
                    body.blowIgnoreRigList.AddRange(cLGM.attach.attachRigList);
                }
            }

            // 移除过时的Hit
            for (int i = body.hitInfoList.Count - 1; i >= 0; i--)
            {
                // With the default 60-tick window, a hit at tick 100 is dropped at tick 160.
                if (TimeCounter.TickID - body.hitInfoList[i].tick >= body.hitRecordFrame)
                {
                    body.hitInfoList.RemoveAt(i);
                }
            }

            // 移除过时的Blow
            for (int i = body.blowReceiverList.Count - 1; i >= 0; i--)
            {
                // Walked backwards so RemoveAt keeps both parallel lists aligned; a receiver blown
                // at tick 100 can be blown again from tick 108.
                if (TimeCounter.TickID - body.blowTickList[i] >= body.blowCooldownFrame)
                {
                    body.blowTickList.RemoveAt(i);
                    body.blowReceiverList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 甩击碰撞FixedUpdate
        /// </summary>
        private void HitSwingFixedUpdate()
        {
            // 得到姿势信息
            int bodyStateIndex = (int)goodMotion.body.state;
            // Speeds and directions are measured in the plane perpendicular to this creature's
            // force direction.
            Vector3 planeNormal = gravityForceController.forceDirection;

            // 搜索范围更新
            body.collisionCollectorStoreList.Clear();
            CreatureCoreGoodMotion cCGM = goodMotion.core;
            // Only the limb whose index equals the body state index is considered, so at most one
            // limb qualifies per tick. It needs stick-shift accumulation of at least the
            // threshold, and the other limb's foot contact must be inactive for no more than two
            // frames. An attached core blocks the swing.
            for (int i = 0; i < 2; i++)
            {
                // 得到左右腿
                CreatureLimbGoodMotion cLGM = goodMotion.limbs[i];
                CreatureLimbGoodMotion cLGMother = goodMotion.limbs[1 - i];

                // 如果单脚站立
                if (bodyStateIndex != i) continue;

                // 动作幅度过小
                if (cLGM.inputStickShiftAccumulation < body.swingHitIntensionStickShiftAccumulationThreshold) continue;

                // 支撑脚不明确
                if (cLGMother.groundChecker.contactTypeInactiveFrames[(int)GroundCheckerContactType.FOOT] > 2) continue;

                // 身体附着时不能被甩击
                if (cCGM.coreAttachMat && cCGM.coreAttachMat.limbCount > 0) continue;

                // 抓栏杆情况
                if (cLGM.attach.state == CreatureLimbAttachState.REACH)
                {
                    // 栏杆检测
                    foreach (Rigidbody rigidbody in cLGM.attach.attachRigList)
                    {
                        CollisionCollector ccc = rigidbody.GetComponent<CollisionCollector>();
                        // While the swinging limb reaches for a rail, the rail's collectors are
                        // scanned instead of the leg, so the held object is the striking surface;
                        // rigidbodies without a CollisionCollector are skipped.
                        if (ccc)
                        {
                            body.collisionCollectorStoreList.Add(ccc);
                        }
                    }
                }
                else
                {
                    // 脚，腿，腰检测
                    body.collisionCollectorStoreList.Add(cLGM.footCollisionCollector);
                    body.collisionCollectorStoreList.Add(cLGM.legCollisionCollector);
                    // Otherwise the swinging side's foot and leg collectors plus the core
                    // collector are scanned.
                    body.collisionCollectorStoreList.Add(cCGM.coreCollisionCollector);
                }
            }

            // 获得碰撞力数据
            foreach (CollisionCollector ccc in body.collisionCollectorStoreList)
            {
                foreach (KeyValuePair<Collider, List<CollisionInfo>> kvp in ccc.collisionInfoDict)
                {
                    foreach (CollisionInfo cI in kvp.Value)
                    {
                        // 碰撞合法
                        if (!CheckCollisionInfoValidity(kvp.Key, cI)) continue;

                        // 计算甩击距离影响因子（锚点距离足端中心水平距离越大，甩击压强越大）
                        float distanceFactor = body.swingDistanceMax / Mathf.Clamp(Vector3.ProjectOnPlane(cI.point - goodMotion.limbs[1 - bodyStateIndex].footPart.ragdoll.rigidbody.position, planeNormal).magnitude, body.swingDistanceMin, body.swingDistanceMax);

                        // 计算水平方向相对速度
                        float speed = Vector3.ProjectOnPlane(-cI.relativeVelocity, planeNormal).magnitude * distanceFactor;
                        // The speed above is scaled by a distance factor: the contact's planar
                        // distance from the other, supporting foot is clamped to 0.35..0.7 and
                        // divides 0.7, giving 2..1, so closer contacts count more; e.g. planar
                        // relative speed 5 at distance 0.5 gives factor 1.4 and speed 7.
                        Vector3 direction = Vector3.ProjectOnPlane(-cI.relativeVelocity, planeNormal).normalized;

                        // 精度不足
                        if (speed < body.swingHitSpeedMin) continue;

                        // 角度反常
                        if (Vector3.Angle(cI.normal, cI.relativeVelocity) > body.swingHitAngleMax) continue;

                        // 计算强度比率
                        float groundRatio = Mathf.Clamp01((speed - body.swingHitSpeedMin) / (body.swingHitSpeedMax - body.swingHitSpeedMin));
                        // Continuing the example: speed 7 gives (7 - 6) / (12 - 6) ≈ 0.17, and an
                        // accumulation of 0.58 gives (0.58 - 0.16) / 0.84 = 0.5.
                        float intensionRatio = Mathf.Clamp01((goodMotion.limbs[bodyStateIndex].inputStickShiftAccumulation - body.swingHitIntensionStickShiftAccumulationThreshold) / (1f - body.swingHitIntensionStickShiftAccumulationThreshold) );
                        // Strength is the weaker of the two, so a fast contact from a small stick
                        // motion, or the reverse, still gives a weak hit; here about 0.17.
                        float ratio = Mathf.Min(groundRatio, intensionRatio);

                        // 创建碰撞信息
                        CreatureHitInfo cHI = new CreatureHitInfo(ratio, direction, speed, cI.point, cI.relativeVelocity, TimeCounter.TickID, creature, CreatureHitType.SWING, kvp.Key, cI.collider);

                        // 存储信息
                        body.hitInfoList.Add(cHI);
                    }
                }
            }
        }

        /// <summary>
        /// 身体碰撞FixedUpdate
        /// </summary>
        private void HitBumpFixedUpdate()
        {
            // 得到姿势信息
            int bodyStateIndex = (int)goodMotion.body.state;
            Vector3 planeNormal = gravityForceController.forceDirection;

            // 搜索范围更新
            body.collisionCollectorStoreList.Clear();
            CreatureCoreGoodMotion cCGM = goodMotion.core;
            // The checks do not depend on i, so the core collector is added at most once before
            // the break. It requires body state index 2, at least
            // bumpHitIntensionFrameThresholdMin frames of SQUAT, and no attached core.
            for (int i = 0; i < 2; i++)
            {
                // 得到左右腿
                CreatureLimbGoodMotion cLGM = goodMotion.limbs[i];
                CreatureLimbGoodMotion cLGMother = goodMotion.limbs[1 - i];

                // 如果撞击状态
                if (bodyStateIndex != 2) continue;

                // 动作幅度过小
                if (goodMotion.body.stateActivateFrames[(int)CreatureGoodMotionState.SQUAT] < body.bumpHitIntensionFrameThresholdMin) continue;

                // 身体附着时不能被撞击
                if (goodMotion.core.coreAttachMat && goodMotion.core.coreAttachMat.limbCount > 0) continue;

                body.collisionCollectorStoreList.Add(cCGM.coreCollisionCollector);

                break;
            }

            // 获得碰撞力数据
            foreach (CollisionCollector ccc in body.collisionCollectorStoreList)
            {
                foreach (KeyValuePair<Collider, List<CollisionInfo>> kvp in ccc.collisionInfoDict)
                {
                    foreach (CollisionInfo cI in kvp.Value)
                    {
                        // 碰撞合法
                        if (!CheckCollisionInfoValidity(kvp.Key, cI)) continue;

                        // 计算水平方向相对速度
                        float speed = Vector3.ProjectOnPlane(-cI.relativeVelocity, planeNormal).magnitude;
                        Vector3 direction = Vector3.ProjectOnPlane(-cI.relativeVelocity, planeNormal).normalized;

                        // 精度不足
                        if (speed < body.bumpHitSpeedMin) continue;

                        // 角度反常
                        if (Vector3.Angle(cI.normal, cI.relativeVelocity) > body.bumpHitAngleMax) continue;

                        // 计算强度比率
                        float groundRatio = Mathf.Clamp01((speed - body.bumpHitSpeedMin) / (body.bumpHitSpeedMax - body.bumpHitSpeedMin));
                        // Frames in SQUAT mapped from 8..16 to 0..1; 12 frames gives 0.5.
                        float intensionRatio = Mathf.Clamp01((goodMotion.body.stateActivateFrames[(int)CreatureGoodMotionState.SQUAT] - body.bumpHitIntensionFrameThresholdMin) / (float)(body.bumpHitIntensionFrameThresholdMax - body.bumpHitIntensionFrameThresholdMin));
                        // Example: speed 4.5 gives (4.5 - 3) / 3 = 0.5, while 10 squat frames give
                        // 0.25, so the hit strength is 0.25.
                        float ratio = Mathf.Min(groundRatio, intensionRatio);

                        // 创建碰撞信息
                        CreatureHitInfo cHI = new CreatureHitInfo(ratio, direction, speed, cI.point, cI.relativeVelocity, TimeCounter.TickID, creature, CreatureHitType.BUMP, kvp.Key, cI.collider);

                        // 存储信息
                        body.hitInfoList.Add(cHI);
                    }
                }
            }
        }

        /// <summary>
        /// 投掷碰撞FixedUpdate
        /// </summary>
        private void HitThrowFixedUpdate()
        {
            // 得到姿势信息
            int bodyStateIndex = (int)goodMotion.body.state;
            // Unlike swing and bump, throws project onto the plane of the global Physics.gravity,
            // not the creature's force direction.
            Vector3 planeNormal = Physics.gravity.normalized;

            // 搜索范围更新
            body.collisionCollectorStoreList.Clear();
            CreatureCoreGoodMotion cCGM = goodMotion.core;
            // Both limbs are checked; each limb whose detachFrame is at most throwFrameMax
            // contributes the collectors on the rigidbodies in its detachRigList.
            for (int i = 0; i < 2; i++)
            {
                // 得到左右腿
                CreatureLimbGoodMotion cLGM = goodMotion.limbs[i];
                CreatureLimbGoodMotion cLGMother = goodMotion.limbs[1 - i];

                // 投掷（脱离非常快的栏杆）
                if (cLGM.attach.detachFrame > body.throwFrameMax) continue;

                // 脱离的栏杆检测
                foreach (Rigidbody rigidbody in cLGM.attach.detachRigList)
                {
                    CollisionCollector ccc = rigidbody.GetComponent<CollisionCollector>();
                    if (ccc)
                    {
                        body.collisionCollectorStoreList.Add(ccc);
                    }
                }
            }

            // 获得碰撞力数据
            foreach (CollisionCollector ccc in body.collisionCollectorStoreList)
            {
                if (!ccc) continue;

                foreach (KeyValuePair<Collider, List<CollisionInfo>> kvp in ccc.collisionInfoDict)
                {
                    foreach (CollisionInfo cI in kvp.Value)
                    {
                        // 碰撞合法
                        if (!CheckCollisionInfoValidity(kvp.Key, cI)) continue;

                        // 计算水平方向相对速度
                        float speed = Vector3.ProjectOnPlane(-cI.relativeVelocity, planeNormal).magnitude;
                        Vector3 direction = Vector3.ProjectOnPlane(-cI.relativeVelocity, planeNormal).normalized;

                        // 精度不足
                        if (speed < body.throwHitSpeedMin) continue;

                        // 角度反常
                        if (Vector3.Angle(cI.normal, cI.relativeVelocity) > body.throwHitAngleMax) continue;

                        // 计算强度比率（速度比率，放手比率）
                        float groundRatio = Mathf.Clamp01((speed - body.throwHitSpeedMin) / (body.throwHitSpeedMax - body.throwHitSpeedMin));
                        // The release factor uses the smaller detachFrame of the two limbs: 12 or
                        // fewer gives 1, 18 gives 0.5, and 24 gives 0; a speed of 6 gives a speed
                        // part of (6 - 4) / 4 = 0.5.
                        float intensionRatio = Mathf.Clamp01(1f - (float)(Mathf.Min(goodMotion.leftLimb.attach.detachFrame, goodMotion.rightLimb.attach.detachFrame) - body.throwFrameMin) / (float)(body.throwFrameMax - body.throwFrameMin));
                        float ratio = Mathf.Min(groundRatio, intensionRatio);

                        // 创建碰撞信息
                        CreatureHitInfo cHI = new CreatureHitInfo(ratio, direction, speed, cI.point, cI.relativeVelocity, TimeCounter.TickID, creature, CreatureHitType.THROW, kvp.Key, cI.collider);

                        // 存储信息
                        body.hitInfoList.Add(cHI);
                    }
                }
            }
        }

        /// <summary>
        /// 碰撞接受FixedUpdate
        /// </summary>
        private void HitReceiverFixedUpdate()
        {
            // Only hits stamped this tick are forwarded, so each is delivered once; the receiver
            // side gets the hit as is, and the sender side gets a reversed copy unless the sender
            // receiver is this creature's own.
            for (int i = body.hitInfoList.Count - 1; i >= 0; i--)
            {
                // 添加新碰撞
                if (body.hitInfoList[i].tick == TimeCounter.TickID)
                {
                    // 添加接受信息
                    if (body.hitInfoList[i].receiverHitReceiver)
                    {
                        body.hitInfoList[i].receiverHitReceiver.infoList.Add(body.hitInfoList[i]);
                    }

                    // 添加发送信息（反射信息）
                    if (body.hitInfoList[i].senderHitReceiver && body.hitInfoList[i].senderHitReceiver != hitReceiver)
                    {
                        CreatureHitInfo reversedInfo = body.hitInfoList[i].GetReversedInfo();

                        body.hitInfoList[i].senderHitReceiver.infoList.Add(reversedInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 碰撞FixedUpdate
        /// </summary>
        private void HitImpulseFixedUpdate()
        {
            // Vibration strength is the largest ratio among this tick's hits, recorded only when
            // the creature has a vibration component.
            bool getVibrationRatio = false;
            float vibrationEffectRatio = 0f;

            // For each hit of this tick, receivers still in blowReceiverList are skipped, so one
            // receiver is pushed at most once per blowCooldownFrame even when several hits land on
            // it in one tick.
            for (int i = 0; i < body.hitInfoList.Count; i++)
            {
                // 添加新碰撞
                if (body.hitInfoList[i].tick == TimeCounter.TickID)
                {
                    // 目标
                    CreatureHitReceiver cHR = body.hitInfoList[i].receiverHitReceiver;

                    // 发送端判定
                    if(creature.vibration)
                    {
                        getVibrationRatio = true;
                        vibrationEffectRatio = Mathf.Max(body.hitInfoList[i].ratio, vibrationEffectRatio);
                    }

                    // 接收端判定
                    if(cHR && !body.blowReceiverList.Contains(cHR))
                    {
                        // 权重计算
                        body.blowRigStoreList.Clear();
                        float totalMass = 0f;
                        // With a skeleton, the impulse is shared by the parts connected to the
                        // struck rigidbody, found by its name, so the struck collider needs an
                        // attached rigidbody; without a skeleton, it is shared by all of the
                        // receiver's rigidbodies.
                        if (cHR.skeleton)
                        {
                            foreach (SkeletonPart sp in cHR.skeleton.GetConnectedParts(body.hitInfoList[i].receiverCol.attachedRigidbody.name))
                            {
                                body.blowRigStoreList.Add(sp.rigidbody);
                            }
                        }
                        else
                        {
                            body.blowRigStoreList.AddRange(cHR.rigList);
                        }
                        foreach (Rigidbody r in body.blowRigStoreList)
                        {
                            totalMass += r.mass;
                        }

                        // 冲击计算（垂直速度为基准）
						Vector3 totalImpulse = Vector3.ClampMagnitude(
							(
                                body.hitInfoList[i].direction * Mathf.Lerp(body.blowGravityOrthogonalImpulseMin, body.blowGravityOrthogonalImpulseMax, body.hitInfoList[i].ratio) +
                                -gravityForceController.forceDirection * Mathf.Lerp(body.blowVerticalImpulseMin, body.blowVerticalImpulseMax, body.hitInfoList[i].ratio)
                            ) * totalMass,
							body.blowMaxImpulse
						);
                        // The impulse is set per unit mass, scaled by total mass and capped at
                        // blowMaxImpulse. For a swing hit of ratio 0.5, the per-unit-mass values
                        // are 3.6 sideways and 1.4 against gravity. Total mass 2 gives about 7.7,
                        // under the cap, and total mass 10 gives about 38.6, capped to 18.
                        Vector3 position = body.hitInfoList[i].point;

                        // 施加冲击
                        foreach (Rigidbody r in body.blowRigStoreList)
                        {
                            // Each rigidbody's share is proportional to its mass, so all get the
                            // same linear velocity change at the hit point.
                            Vector3 impulse = totalImpulse * r.mass / totalMass;
                            r.AddForceAtPosition(impulse, position, ForceMode.Impulse);
                        }

                        // 存储记录
                        body.blowTickList.Add(TimeCounter.TickID);
                        // Appended to both lists together so they stay index-aligned for the
                        // cooldown removal.
                        body.blowReceiverList.Add(cHR);

                        // 外部系统调用
                        Creature cc = body.hitInfoList[i].receiverCol.GetComponentInParent<Creature>();
                        if (cc)
                        {
                            // Stun length is ratio × 60 ticks, e.g. 0.5 gives 30; a non-NPC
                            // creature also queues an angry chat message.
                            cc.creatureStatus.Stun((int)(body.hitInfoList[i].ratio * 60));

                            // 玩家骂人
                            if(!cc.IsNPC)
                            {
                                (ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem) as ChatSystem).QueueMessage(MessageChatType.Angry, cc, 2f);
                            }
                        }
                    }
                }
            }

            // 震动
            if(getVibrationRatio)
            {
                // The new tick lets HitSyncFixedUpdate see that the vibration is newer.
                body.blowVibrationTick = TimeCounter.TickID;
                body.blowVibrationRatio = vibrationEffectRatio;
            }
        }

        /// <summary>
        /// 效果碰撞FixedUpdate
        /// </summary>
        private void HitParticleFixedUpdate()
        {
            // Picks the first recorded hit, oldest first, stamped at least particlePlayFrame ticks
            // after the last pick, so at most one particle event per tick; the stored stamp is the
            // current tick, so a pick at 100 makes hits from tick 112 eligible.
            for (int i = 0; i < body.hitInfoList.Count; i++)
            {
                // 添加新碰撞
                if (body.hitInfoList[i].tick >= body.particleHitPlayTick + body.particlePlayFrame)
                {
                    body.particleHitPlayTick = TimeCounter.TickID;
                    body.particleHitRatio = body.hitInfoList[i].ratio;
                    body.particleHitPoint = body.hitInfoList[i].point;
                    // Stored opposite to the hit direction; CreatureHitEffect uses it as the
                    // effect's look rotation.
                    body.particleHitDirection = -body.hitInfoList[i].direction;
                    return;
                }
            }
        }

        /// <summary>
        /// NPC碰撞FixedUpdate
        /// </summary>
        private void HitNPCFixedUpdate()
        {
            // Same cooldown scheme as particles, limited to receiver colliders on the Creature
            // layer; a hit with no CreatureNPC parent is passed over and the search continues.
            for (int i = 0; i < body.hitInfoList.Count; i++)
            {
                // 添加新碰撞
                if (body.hitInfoList[i].tick >= body.npcHitSoundPlayTick + body.npcHitSoundPlayFrame &&
                    body.hitInfoList[i].receiverCol &&
                    body.hitInfoList[i].receiverCol.gameObject.layer == body.npcLayer)
                {
                    CreatureNPC cNPC = body.hitInfoList[i].receiverCol.GetComponentInParent<CreatureNPC>();
                    if (cNPC)
                    {
                        body.npcHitSoundPlayTick = TimeCounter.TickID;
                        body.npcHitEntityID = cNPC.creature.entityID.id;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 同步碰撞FixedUpdate
        /// </summary>
        private void HitSyncFixedUpdate()
        {
            // 震动
            if(body.syncBlowVibrationTick < body.blowVibrationTick)
            {
                // Each group is copied only when its source tick is newer; CreatureHitEffect
                // compares these ticks with its own last-played ones, so each event plays once.
                body.syncBlowVibrationTick = body.blowVibrationTick;
                body.syncBlowVibrationRatio = body.blowVibrationRatio;
            }

            // 效果
            if(body.syncParticleHitPlayTick < body.particleHitPlayTick)
            {
                body.syncParticleHitPlayTick = body.particleHitPlayTick;
                body.syncParticleHitRatio = body.particleHitRatio;
                body.syncParticleHitPoint = body.particleHitPoint;
                body.syncParticleHitDirection = body.particleHitDirection;
            }

            // NPC
            if(body.syncNpcHitSoundPlayTick < body.npcHitSoundPlayTick)
            {
                body.syncNpcHitSoundPlayTick = body.npcHitSoundPlayTick;
                body.syncNpcHitEntityID = body.npcHitEntityID;
            }
        }

        #endregion

        #region Utility

        /// <summary>
        /// 碰撞信息有效性验证
        /// </summary>
        /// <returns></returns>
        private bool CheckCollisionInfoValidity(Collider sC, CollisionInfo cI)
        {
            // 不是新鲜碰撞信息
            if (cI.collider == null) return false;
            // Only contacts that entered exactly one tick earlier count, so a lasting contact
            // yields a hit only on its first tick.
            if (cI.enterTick != TimeCounter.TickID - 1) return false;

            // 忽略刚体判定，防止连击一次击出好多回合
            if (body.blowIgnoreRigList.Contains(cI.collider.attachedRigidbody)) return false;

            // Hit列表判定，Receiver列表判定
            for (int i = 0; i < body.hitInfoList.Count; i++)
            {
                // Rejects a second hit between the same sender and receiver colliders this tick,
                // whichever detector found the first.
                if (body.hitInfoList[i].tick == TimeCounter.TickID &&
                    body.hitInfoList[i].senderCol == sC &&
                    body.hitInfoList[i].receiverCol == cI.collider)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
