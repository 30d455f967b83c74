/*
 * Drives a two-legged ragdoll on each physics tick by turning the states of its two limbs and
 * their stick input into forces and torques on its rigidbody parts. Tick runs a fixed pipeline:
 * attachment cleanup, per-limb updates, unit selection, role indices, then friction, lift,
 * skeleton alignment and horizontal acceleration. Later steps read the indices, ratios and targets
 * that earlier steps store on the shared body object. Limb index 0 is the left limb and 1 the
 * right; in the role indices 2 means both limbs and -1 means none. The public helpers convert
 * between stick vectors and planned step or squat vectors with the same leg-angle model, predict
 * where a foot lands, and report which motion the limb states describe.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
	/// <summary>
	/// Unity adds a CreatureDefaultAttach to this GameObject when it is missing. The attach step
	/// reads that component's limb attach states and attachable list on every tick.
	/// </summary>
	[RequireComponent(typeof(CreatureDefaultAttach))]
	public class CreatureDefaultMotion : CreatureMotion
	{
		#region Inspector
		/// <summary>
		/// Grid of motion units read as rows[left limb state].columns[right limb state].
		/// UnitFixedUpdate picks a cell from it when a limb state changes, and the step and squat
		/// helpers read the IDLE/REACH and REACH/REACH cells for their leg angles.
		/// </summary>
		public CreatureDefaultMotionUnitMatrix unitMatrix;
		#endregion

		#region Interface
        public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_DefaultMotion; } }
		#endregion

		#region Private
		#region Fields
		/// <summary>
		/// References copied from creature in Init. Unity does not serialize NonSerialized fields,
		/// so they hold values only after Init has run.
		/// </summary>
		[System.NonSerialized] public CreatureInput input;
		[System.NonSerialized] public CreatureRagdoll ragdoll;
		[System.NonSerialized] public CreatureSkeleton skeleton;
		[System.NonSerialized] public CreatureDefaultAttach attach;
		
		/// <summary>
		/// Shared state for the whole pipeline: the update steps write role indices, ratios and
		/// targets here and read tuning values from it.
		/// </summary>
		[System.NonSerialized] public CreatureBodyDefaultMotion body;
		[System.NonSerialized] public CreatureCoreDefaultMotion core;
		/// <summary>
		/// The constructor index (0 for left, 1 for right) matches the position of each limb in the
		/// limbs array.
		/// </summary>
		[System.NonSerialized] public CreatureLimbDefaultMotion leftLimb;
		[System.NonSerialized] public CreatureLimbDefaultMotion rightLimb;
		
		/// <summary>
		/// Lets each step address a limb as i and its partner as 1 - i.
		/// </summary>
		[System.NonSerialized] public CreatureLimbDefaultMotion[] limbs;

        /// <summary>
        /// Five parts, fixed in Init: core, then leg and foot of each limb. Lift forces and
        /// horizontal acceleration are computed over this list.
        /// </summary>
        [System.NonSerialized] public List<CreaturePartDefaultMotion> bodyPartList;
        /// <summary>
        /// Starts as a copy of bodyPartList. An attach part is removed from it when its limb stops
        /// reaching. Friction, lift balance, alignment and balance forces are applied over this
        /// list.
        /// </summary>
        [System.NonSerialized] public List<CreaturePartDefaultMotion> partList;

        /// <summary>
        /// Unit last picked from unitMatrix. It is replaced only when either limb's state differs
        /// from its first history entry.
        /// </summary>
        [System.NonSerialized] public CreatureDefaultMotionUnit unitRuntime;

        /// <summary>
        /// Tolerance in degrees. AlignDirectionFixedUpdate uses it to treat the two stick vectors
        /// as parallel.
        /// </summary>
        private const float FLOAT_ERROR_COMPENSATION = 0.001f;
        #endregion
		#endregion

		/// <summary>
		/// Must run before the first Tick. creature is read only after base.Init. The leg and foot
		/// parts of each limb are read right after the limb objects are built, so the limb
		/// constructors must have created them.
		/// </summary>
		public override void Init(EntityID entityID, int tickID)
		{
			base.Init(entityID, tickID);
			
			input = creature.input;
			ragdoll = creature.ragdoll;
			skeleton = creature.skeleton;
			attach = creature.GetComponent<CreatureDefaultAttach>();
			
			body = new CreatureBodyDefaultMotion(this);
            core = new CreatureCoreDefaultMotion(this, ragdoll.corePart, skeleton.corePart);
            leftLimb = new CreatureLimbDefaultMotion(this, 0);
            rightLimb = new CreatureLimbDefaultMotion(this, 1);

            limbs = new CreatureLimbDefaultMotion[2] { leftLimb, rightLimb };

            bodyPartList = new List<CreaturePartDefaultMotion>();
            bodyPartList.Add(core);
            for (int i = 0; i < 2; i++)
            {
                bodyPartList.Add(limbs[i].legPart);
                bodyPartList.Add(limbs[i].footPart);
            }
            // A separate list, so removing attach parts from partList never shrinks bodyPartList.
            partList = new List<CreaturePartDefaultMotion>(bodyPartList);
		}

		/// <summary>
		/// Step order matters. The indices that IndexFixedUpdate sets feed friction, lift,
		/// alignment and acceleration in the same tick, and attach cleanup runs first so that
		/// dropped attach parts take no forces.
		/// </summary>
		public override void Tick(int tickID)
		{
            // The tick does nothing unless the status reads normal.
            if (!this.creature.creatureStatus.isNormal) { return; }
			
            AttachFixedUpdate();
			LimbFixedUpdate();
			// Runs after the limb updates, so it compares the limb states they leave against each
			// limb's history.
			UnitFixedUpdate();
			IndexFixedUpdate();
			FrictionFixedUpdate();
			LiftFixedUpdate();
			AlignFixedUpdate();
            AccelerationFixedUpdate();
		}

		#region Private
		#region Interface
        /// <summary>
        /// For each limb whose attach state is not REACH, drops the limb's attach part and removes
        /// it from partList so that later steps stop pushing it. It then records on body whether
        /// any attachable has at least one limb on it.
        /// </summary>
        private void AttachFixedUpdate()
        {
            for (int i = 0; i < 2; i++)
            {
                CreatureLimbDefaultMotion limb = limbs[i];

                if (attach.limbs[i].attachState != CreatureLimbAttachState.REACH)
                {
                    if (limb.attachPart != null)
                    {
                        partList.Remove(limb.attachPart);
                        limb.attachPart = null;
                    }
                }
            }
            
            // OR over all attachables. It stays false when attachableList is empty.
            bool partAttachedTag = false;
            {
                foreach (CreatureAttachable attachable in attach.attachableList)
                {
                    partAttachedTag |= (attachable.limbList.Count > 0);
                }
            }
            body.partAttachedTag = partAttachedTag;
        }

		private void LimbFixedUpdate()
		{
			for (int i = 0; i < 2; i++)
			{
				limbs[i].OnFixedUpdate();
			}
		}
		
		/// <summary>
		/// Sets the four role indices on body from the pair of limb states. Later steps use
		/// faceLimbIndex to steer facing, supportLimbIndex for the weight-bearing foot,
		/// reachLimbIndex for the stepping limb and accLimbIndex for the stick that drives
		/// acceleration.
		/// </summary>
		private void IndexFixedUpdate()
		{
            for (int i = 0; i < 2; i++) 
			{
                CreatureLimbDefaultMotion limb0 = limbs[i];
                CreatureLimbDefaultMotion limb1 = limbs[1 - i];

                // The limb whose state compares greater than or equal to its partner's becomes
                // limb0, and i = 0 wins a tie. If limbs[0] compares lower, i = 1 passes this test,
                // so exactly one iteration reaches break. Example: with both limbs FASTEN, i = 0
                // passes on the tie and the both-support case is written.
                if (limb0.state >= limb1.state) 
				{
                    if (limb0.state == CreatureLimbDefaultMotionState.FASTEN) 
					{
                        if (limb1.state == CreatureLimbDefaultMotionState.FASTEN) 
						{
							// 両足支柱のとき
							// Both legs are fulcrum
							body.faceLimbIndex = -1;
							body.supportLimbIndex = 2;
							body.reachLimbIndex = -1;
							body.accLimbIndex = -1;
                        } else if (limb1.state == CreatureLimbDefaultMotionState.GRAB || limb1.state == CreatureLimbDefaultMotionState.REACH) {
							// 片足支柱、もう片足をつかみ/伸ばすとき
							// When one foot is supporting and the other foot is gripping
							body.faceLimbIndex = 1 - i;
							body.supportLimbIndex = i;
							body.reachLimbIndex = 1 - i;
							body.accLimbIndex = 1 - i;
                        } else {
							// 片足支柱、もう片足が遊んでいれるとき
							// When one foot is supporting and the other foot is playing
							body.faceLimbIndex = -1;
							body.supportLimbIndex = i;
							body.reachLimbIndex = 1 - i;
							body.accLimbIndex = -1;
						}
                    } else if (limb0.state == CreatureLimbDefaultMotionState.GRAB) {
                        if (limb1.state == CreatureLimbDefaultMotionState.GRAB) {
							// 両足をつかむとき
							// When grabbing both legs
							body.faceLimbIndex = 2;
							body.supportLimbIndex = 2;
							body.reachLimbIndex = 2;
							body.accLimbIndex = 2;
                        } else if (limb1.state == CreatureLimbDefaultMotionState.REACH) {
							// 片足をつかみ、もう片足を伸ばすとき
							// When grabbing one leg and reaching the other leg
							body.faceLimbIndex = 2;
							body.supportLimbIndex = 1 - i;
							body.reachLimbIndex = i;
							body.accLimbIndex = 2;
                        } else {
							// 片足をつかみ、もう片足が遊んでいるとき
							// When grabbing one leg and the other leg is playing
							body.faceLimbIndex = i;
							body.supportLimbIndex = 1 - i;
							body.reachLimbIndex = i;
							body.accLimbIndex = -1;
						}
                    } else if (limb0.state == CreatureLimbDefaultMotionState.REACH) {
                        if (limb1.state == CreatureLimbDefaultMotionState.REACH) {
							// 両足を伸ばすとき
							// When reaching for both legs
							body.faceLimbIndex = 2;
							body.supportLimbIndex = 2;
							body.reachLimbIndex = 2;
							body.accLimbIndex = 2;
                        } else {
							// 片足を伸ばし、もう片足が遊んでいるとき
							// When one leg is stretched out and the other leg is playing
							body.faceLimbIndex = i;
							body.supportLimbIndex = 1-i;
							body.reachLimbIndex = i;
							body.accLimbIndex = i;
						}
                    } else {
						// 両足共遊び
                        // Both legs are idle
                        body.faceLimbIndex = -1;
                        body.supportLimbIndex = 2;
                        body.reachLimbIndex = -1;
                        body.accLimbIndex = -1;
                    }
                    break;
                } else {
					continue;
				}
            }
		}
		
		/// <summary>
		/// Picks a new unit only on a state change of either limb, then lets the unit write into
		/// this motion through Assign. A local copy of this is passed because this cannot be passed
		/// by ref inside a class.
		/// </summary>
		private void UnitFixedUpdate()
		{
            if (leftLimb.historyStates[0] != leftLimb.state || rightLimb.historyStates[0] != rightLimb.state)
            {
                unitRuntime = unitMatrix.rows[(int)leftLimb.state].columns[(int)rightLimb.state];
                CreatureDefaultMotion motion = this;
                unitRuntime.Assign(ref motion);
            }
        }
		
		/// <summary>
		/// With a single support foot, that foot gets frictionFootSupport and the other foot
		/// frictionFootReach. With index -1 or 2, both feet get support friction.
		/// </summary>
		private void FrictionFixedUpdate()
		{
			if (body.supportLimbIndex >= 0 && body.supportLimbIndex < 2)
			{
                limbs[1 - body.supportLimbIndex].footPart.friction = body.frictionFootReach;
				limbs[body.supportLimbIndex].footPart.friction = body.frictionFootSupport;
			}
			else
			{
                limbs[0].footPart.friction = body.frictionFootSupport;
                limbs[1].footPart.friction = body.frictionFootSupport;
			}

            // Writes each part's friction into both the static and the dynamic friction of every
            // collider of that part. In Unity, Collider.material gives the collider its own
            // material instance, so colliders that share the asset are not changed.
            for (int i = 0; i < partList.Count; i++)
            {
                CreaturePartDefaultMotion part = partList[i];
                List<Collider> colliderList = part.ragdoll.colliderList;
                for (int j = 0; j < colliderList.Count; j++)
                {
                    Collider collider = colliderList[j];
                    collider.material.staticFriction = part.friction;
                    collider.material.dynamicFriction = part.friction;
                }
            }
		}
		
		/// <summary>
		/// Holds parts up against gravity in proportion to their mass and the ratios set here, then
		/// pushes down on the support feet by the same total. The body parts' lift therefore shapes
		/// the posture without lifting the whole creature.
		/// </summary>
		private void LiftFixedUpdate()
		{
            // 共通の処理
            for (int i = 0; i < bodyPartList.Count; i++)
            {
                CreaturePartDefaultMotion part = bodyPartList[i];
                // Resets every body part each tick, so ratios from an earlier support arrangement
                // do not linger.
                part.liftAntiGravityRatio = 0.0f;
                part.liftBalanceRatio = 0.0f;
                part.liftForceMax = body.liftBodyForceMax;
            }
            
            core.liftAntiGravityRatio = body.liftCoreAntiGravityRatio;

            // A single support foot: the reaching limb's leg and foot get the reach ratios, and
            // the supporting limb's leg and foot get the support ratios.
            if (body.supportLimbIndex >= 0 && body.supportLimbIndex < 2)
            {
                limbs[1 - body.supportLimbIndex].legPart.liftAntiGravityRatio = body.liftLegReachAntiGravityRatio;
                limbs[1 - body.supportLimbIndex].footPart.liftAntiGravityRatio = body.liftFootReachAntiGravityRatio;
                limbs[body.supportLimbIndex].legPart.liftAntiGravityRatio = body.liftLegSupportAntiGravityRatio;
                limbs[body.supportLimbIndex].footPart.liftAntiGravityRatio = body.liftFootSupportAntiGravityRatio;

                // Only the support foot carries the counterforce, so it takes the full negative
                // total lift.
                limbs[body.supportLimbIndex].footPart.liftBalanceRatio = 1.0f;
            }
            else
            {
                limbs[0].legPart.liftAntiGravityRatio = body.liftLegSupportAntiGravityRatio;
                limbs[0].footPart.liftAntiGravityRatio = body.liftFootSupportAntiGravityRatio;
                limbs[1].legPart.liftAntiGravityRatio = body.liftLegSupportAntiGravityRatio;
                limbs[1].footPart.liftAntiGravityRatio = body.liftFootSupportAntiGravityRatio;

                // With both feet or neither foot marked as support, the counterforce is split
                // evenly, and the two ratios still add up to 1.
                limbs[0].footPart.liftBalanceRatio = 0.5f;
                limbs[1].footPart.liftBalanceRatio = 0.5f;
            }

            for (int i = 0; i < 2; i++)
            {
                CreatureLimbDefaultMotion limb = limbs[i];

                // Attach parts get their own lift ratio and force cap. A zero balance ratio means
                // they take no share of the counterforce.
                if (limb.attachPart != null)
                {
                    limb.attachPart.liftAntiGravityRatio = body.liftAttachAntiGravityRatio;
                    limb.attachPart.liftBalanceRatio = 0.0f;
                    limb.attachPart.liftForceMax = body.liftAttachForceMax;
                }
            }

            // Example: a 2 kg part with ratio 0.5 under 9.81 m/s² gravity gets 9.81 N, which a
            // liftForceMax of 5 clamps to 5 N. Negative ratios clamp at -liftForceMax.
            float fGravity = Physics.gravity.magnitude;
            float fTotalLiftForce = 0.0f;
            for (int i = 0; i < bodyPartList.Count; i++)
            {
                CreaturePartDefaultMotion part = bodyPartList[i];
                float liftForce = Mathf.Clamp(fGravity * part.ragdoll.rigidbody.mass * part.liftAntiGravityRatio, -part.liftForceMax, part.liftForceMax);
                part.liftForce = liftForce;
                fTotalLiftForce += liftForce;
            }
            
            // Among the body parts the balance ratios add up to 1, so these forces together cancel
            // fTotalLiftForce, which is summed over bodyPartList only.
            for (int i = 0; i < partList.Count; i++)
            {
                CreaturePartDefaultMotion part = partList[i];
                float liftBalanceForce = -fTotalLiftForce * part.liftBalanceRatio;
                part.liftBalanceForce = liftBalanceForce;
            }

            for (int i = 0; i < partList.Count; i++)
            {
                CreaturePartDefaultMotion part = partList[i];
                // Applied along world up as a continuous force, so the physics engine scales it by
                // the step time.
                part.ragdoll.AddForce((part.liftForce + part.liftBalanceForce) * Vector3.up, ForceMode.Force);
            }
        }

        /// <summary>
        /// Order matters. The stick and core-spin ratios feed the direction and angle steps. The
        /// skeleton pose must be set before the stride raycast and the force steps read it. Align
        /// forces must exist before the balance step sums them.
        /// </summary>
        private void AlignFixedUpdate()
        {
            AlignStickFixedUpdate();
            AlignCoreAngularSpeedFixedUpdate();
            AlignIdFixedUpdate();
            AlignDirectionFixedUpdate();
            AlignAngleFixedUpdate();
            AlignSkeletonFixedUpdate();
            AlignStrideFixedUpdate();
            AlignStringFixedUpdate();
            AlignForceAndTorqueFixedUpdate();
            AlignBalanceFixedUpdate();
        }

		/// <summary>
		/// Pushes all body parts, and any attach parts, along one horizontal direction. The push is
		/// an acceleration turned into force by each part's mass and then capped, so heavy parts do
		/// not outrun their cap.
		/// </summary>
		private void AccelerationFixedUpdate()
		{
            for (int i = 0; i < bodyPartList.Count; i++)
            {
                bodyPartList[i].accHForceMax = body.accHBodyForceMax;
            }
            for (int i = 0; i < 2; i++)
            {
                if (limbs[i].attachPart != null)
                {
                    limbs[i].attachPart.accHForceMax = body.accHAttachForceMax;
                }
            }

			
			// accLimbIndex -1 gives no push, 0 or 1 gives that limb's camera-space stick, and 2
			// gives the sum of both sticks clamped to length 1.
			if (body.accLimbIndex < 0)
			{
				body.accHVector = Vector3.zero;
			}
			else if (body.accLimbIndex < 2)
			{
				body.accHVector = limbs[body.accLimbIndex].inputStickCamVector;
			}
			else
			{
				body.accHVector = Vector3.ClampMagnitude(leftLimb.inputStickCamVector + rightLimb.inputStickCamVector, 1.0f);
			}

			float accMagnitude = 0.0f;
			// Attachment takes priority. Otherwise the air value is used only when neither foot's
			// ground checker reports GROUND.
			if (attach.bodyAttachedTag)
			{
				accMagnitude = body.accHAttached;
			}
			else
			{
                if (leftLimb.footGroundChecker.contactType != GroundCheckerContactType.GROUND && rightLimb.footGroundChecker.contactType != GroundCheckerContactType.GROUND)
				{
					accMagnitude = body.accHAir;
				}
				else
				{
					accMagnitude = body.accHLand;
				}
			}

            ragdoll.localRagdoll.GetAllParts();

            for (int i = 0; i < bodyPartList.Count; i++)
            {
                CreaturePartDefaultMotion part = bodyPartList[i];
                // Example: accMagnitude 10 on a 3 kg part gives 30, which an accHForceMax of 20
                // caps to 20 N. The force is then scaled by accHVector, which is at most length 1
                // when both sticks are combined.
                part.ragdoll.AddForce(body.accHVector * Mathf.Min(accMagnitude * part.ragdoll.rigidbody.mass, part.accHForceMax));
            }

            for (int i = 0; i < 2; i++)
            {
                CreatureLimbDefaultMotion limb = limbs[i];

                if (limb.attachPart != null)
                {
                    CreaturePartDefaultMotion attachpart = limb.attachPart;
                    attachpart.ragdoll.AddForce(body.accHVector * Mathf.Min(accMagnitude * attachpart.ragdoll.rigidbody.mass, attachpart.accHForceMax));
                }
            }
        }

        /// <summary>
        /// Turns each limb's stick motion into two ratios: how fast the stick is moving, and how
        /// its magnitude changed. Judging by the subtraction, input[0] and input[1] are the two
        /// entries compared.
        /// </summary>
        private void AlignStickFixedUpdate()
        {
            for (int i = 0; i < 2; i++)
            {
                CreatureLimbDefaultMotion limb = limbs[i];

                // Example: deltaMin 0.1, deltaMax 0.5 and a stick change of 0.3 give (0.3 - 0.1) /
                // 0.4 = 0.5. Multiplied by an inputStickRatio of 0.8, that is 0.4.
                float alignStickDeltaRatio = limb.inputStickRatio * Mathf.Clamp01(((limb.input[0].stick - limb.input[1].stick).magnitude - body.alignStickDeltaMin) / (body.alignStickDeltaMax - body.alignStickDeltaMin));
                float alignStickMagDeltaRatio = Mathf.Clamp(limb.input[0].stickMag - limb.input[1].stickMag, -1.0f, 1.0f);

                limb.alignStickDeltaRatio = alignStickDeltaRatio;
                limb.alignStickMagDeltaRatio = alignStickMagDeltaRatio;
            }
        }

        /// <summary>
        /// Measures how fast the core spins about world up and maps it to 0..1 for the direction,
        /// angle and stiffness steps.
        /// </summary>
        private void AlignCoreAngularSpeedFixedUpdate()
        {
            Vector3 coreAngVelocity = core.ragdoll.AvgAngVelocity;
            // Example: 2 rad/s about up is 114.6 deg/s. With min 30 and max 180 this gives (114.6
            // - 30) / 150 = 0.564.
            float alignCoreAngularSpeedRatio = Mathf.Clamp01((Mathf.Abs(Vector3.Dot(coreAngVelocity, Vector3.up)) * Mathf.Rad2Deg - body.alignCoreAngularSpeedMin) / (body.alignCoreAngularSpeedMax - body.alignCoreAngularSpeedMin));

            core.alignCoreAverageAngularVelocity = coreAngVelocity;
            core.alignCoreAngularSpeedRatio = alignCoreAngularSpeedRatio;
        }

        /// <summary>
        /// Picks the id of the part the skeleton is anchored to. If exactly one foot is fastened,
        /// that foot. If both are fastened or the body is attached, id 0. Otherwise the foot
        /// opposite the single reaching limb, or the only grounded foot when no limb reaches, and
        /// id 0 in every remaining case.
        /// </summary>
        private void AlignIdFixedUpdate()
        {
            for (int i = 0; i < 2; i++)
            {
                CreatureLimbDefaultMotion limb = limbs[i];
                CreatureLimbDefaultMotion limbHisotry = limbs[1 - i];

                // When only the partner is fastened, this iteration matches nothing. The loop
                // moves on, and the next iteration takes the fastened limb as limb.
                if (limb.state == CreatureLimbDefaultMotionState.FASTEN)
                {
                    if (limbHisotry.state == CreatureLimbDefaultMotionState.FASTEN)
                    {
                        // 両足支柱時
                        body.alignPartId = 0;
                        break;
                    }
                    else
                    {
                        body.alignPartId = Creature.ID_FEET[i];
                        break;
                    }
                }
                else
                {
                    if (limbHisotry.state != CreatureLimbDefaultMotionState.FASTEN)
                    {
                        if (attach.bodyAttachedTag)
                        {
                            body.alignPartId = 0;
                            break;
                        }
                        else
                        {
                            if (body.reachLimbIndex < 0)
                            {
                                if (limb.footGroundChecker.contactType == GroundCheckerContactType.GROUND && limbHisotry.footGroundChecker.contactType == GroundCheckerContactType.NONE)
                                {
                                    body.alignPartId = Creature.ID_FEET[i];
                                    break;
                                }
                                else if (limb.footGroundChecker.contactType == GroundCheckerContactType.NONE && limbHisotry.footGroundChecker.contactType == GroundCheckerContactType.GROUND)
                                {
                                    body.alignPartId = Creature.ID_FEET[1 - i];
                                    break;
                                }
                                else
                                {
                                    body.alignPartId = 0;
                                    break;
                                }
                            }
                            else if (body.reachLimbIndex < 2)
                            {
                                body.alignPartId = Creature.ID_FEET[1 - body.reachLimbIndex];
                                break;
                            }
                            else
                            {
                                body.alignPartId = 0;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steers the target facing direction toward a direction built from the sticks. The turn
        /// per tick grows with how fast the stick moves and the core spins.
        /// </summary>
        private void AlignDirectionFixedUpdate()
        {
            Vector3 alignDirection = Vector3.zero;
            float alignDirectionRatio = 0.0f;

            // With no face limb, the target stays where it is and the ratio is 0, so only the
            // minimum rotate angle applies.
            if (body.faceLimbIndex < 0)
            {
                alignDirection = body.alignTargetDirection;
                alignDirectionRatio = 0.0f;
            }
            else if (body.faceLimbIndex < 2)
            {
                // The stick direction is turned +90 degrees about up for the left limb (i = 0) and
                // -90 degrees for the right limb (i = 1). A sideways stick push therefore becomes
                // a facing direction.
                alignDirection = Quaternion.AngleAxis(-(2 * body.faceLimbIndex - 1) * 90.0f, Vector3.up) * limbs[body.faceLimbIndex].inputStickCamDirection;
                // Example: core ratio 0.6, stick delta ratio 0.4 and magnitude delta 0.5 give
                // min(0.6, 0.4 × 0.5) = 0.2.
                alignDirectionRatio = Mathf.Min(core.alignCoreAngularSpeedRatio, limbs[body.faceLimbIndex].alignStickDeltaRatio * (1.0f - Mathf.Abs(limbs[body.faceLimbIndex].alignStickMagDeltaRatio)));
            }
            else
            {
                // Sticks pointing the same way within FLOAT_ERROR_COMPENSATION degrees are summed
                // as they are. Otherwise each stick gets the same ±90 degree turn used for a
                // single face limb.
                if (Vector3.Angle(limbs[0].inputStickCamVector, limbs[1].inputStickCamVector) <= FLOAT_ERROR_COMPENSATION)
                {
                    alignDirection = leftLimb.inputStickCamVector + rightLimb.inputStickCamVector;
                    alignDirection = alignDirection.normalized;
                }
                else
                {
                    alignDirection = Vector3.zero;
                    for (int i = 0; i < 2; i++)
                    {
                        alignDirection += Quaternion.AngleAxis(-(2 * i - 1) * 90.0f, Vector3.up) * limbs[i].inputStickCamVector;
                    }
                    alignDirection = alignDirection.normalized;
                }

                // The stronger stick motion of the two limbs sets the ratio, still capped by the
                // core spin ratio.
                alignDirectionRatio = Mathf.Min(core.alignCoreAngularSpeedRatio, Mathf.Max(leftLimb.alignStickDeltaRatio, rightLimb.alignStickDeltaRatio) * Mathf.Max(1.0f - Mathf.Abs(leftLimb.alignStickMagDeltaRatio), 1.0f - Mathf.Abs(rightLimb.alignStickMagDeltaRatio)));
            }

            // Example: a min of 2, a max of 10 and a ratio of 0.2 give 2 + 8 × 0.2 = 3.6 degrees
            // of turn this tick.
            float alignDirectionRotateAngle = Mathf.Lerp(body.alignDirectionRotateAngleMin, body.alignDirectionRotateAngleMax, alignDirectionRatio);
            Vector3 alignFaceDirection = Vector3.ProjectOnPlane(core.ragdoll.transform.forward, Vector3.up).normalized;
            // RotateTowards turns the old target by at most that angle, in radians. Its zero
            // magnitude step keeps the old length, which is then normalized.
            Vector3 alignTargetDirection = Vector3.RotateTowards(body.alignTargetDirection, alignDirection, alignDirectionRotateAngle * Mathf.Deg2Rad, 0.0f).normalized;
            float alignDirectionAngleGap = Vector3.Angle(alignFaceDirection, alignDirection);
            // The gap between the core's flattened forward and the wanted direction, mapped to
            // 0..1: 90 degrees gives 0.5 and 180 degrees gives 1.
            float alignDirectionAngleGapRatio = (alignDirectionAngleGap * Mathf.Deg2Rad) / Mathf.PI;

            body.alignDirectionRotateAngle = alignDirectionRotateAngle;
            body.alignFaceDirection = alignFaceDirection;
            body.alignTargetDirection = alignTargetDirection;
            body.alignDirectionAngleGap = alignDirectionAngleGap;
            body.alignDirectionAngleGapRatio = alignDirectionAngleGapRatio;
        }

        /// <summary>
        /// Sets roll angles, in degrees, for the legs, feet, attach parts and core. The skeleton
        /// step tilts each part's up vector by these angles.
        /// </summary>
        private void AlignAngleFixedUpdate()
        {
            if (body.reachLimbIndex < 0)
            {
                core.alignAngle = 0.0f;

                // With no reaching limb, the legs are made mirror images with the core upright.
                // Example: left -10 and right 20 give a = (10 + 20) / 2 = 15, so left becomes -15
                // and right 15.
                float alignAngle = (-leftLimb.legPart.alignAngle + rightLimb.legPart.alignAngle) * 0.5f;
                for (int i = 0; i < 2; i++)
                {
                    CreatureLimbDefaultMotion limb = limbs[i];
                    limb.legPart.alignAngle = (2 * i - 1) * alignAngle;
                    limb.footPart.alignAngle = 0.0f;
                }

                return;
            }

            // Example: a gap ratio of 0.25 against a threshold of 0.5 gives t = 0.5, so a
            // multiplier max of 2 becomes 1.5 and a min of 0.5 becomes 0.75.
            float alignLegAngleMultiplierMax = Mathf.Lerp(1.0f, body.alignLegAngleMultiplierMax, Mathf.Clamp01(body.alignDirectionAngleGapRatio / body.alignLegAngleRatioThreshold));
            float alignLegAngleMultiplierMin = Mathf.Lerp(1.0f, body.alignLegAngleMultiplierMin, Mathf.Clamp01(body.alignDirectionAngleGapRatio / body.alignLegAngleRatioThreshold));
            // alignStrideRatio here still holds the previous tick's value, because
            // AlignStrideFixedUpdate runs later in AlignFixedUpdate.
            float alignLegAngleMultiplier = Mathf.Lerp(alignLegAngleMultiplierMin, alignLegAngleMultiplierMax, Mathf.Max(core.alignCoreAngularSpeedRatio, Mathf.Clamp01(1.0f - body.alignStrideRatio)));
            body.alignLegAngleMultiplier = alignLegAngleMultiplier;

            if (body.reachLimbIndex < 2)
            {
                float stickRatio = limbs[body.reachLimbIndex].inputStickRatio;

                // Below the activation threshold, the leg and core angles keep the values earlier
                // ticks gave them.
                if (limbs[body.reachLimbIndex].alignStickMagDeltaRatio < body.alignStickMagDeltaActivateThreshold)
                {
                    return;
                }

                // iSide is -1 for the left limb and +1 for the right, and the support leg tilts
                // the opposite way. Example: right limb, reach base 30, stick 0.5 and multiplier 1
                // give +15, and a support base of 10 gives -5.
                int iSide = 2 * body.reachLimbIndex - 1;
                float alignLegReachAngle = body.alignLegReachAngleBase * stickRatio * alignLegAngleMultiplier * iSide;
                float alignLegSupportAngle = body.alignLegSupportAngleBase * stickRatio * alignLegAngleMultiplier * -iSide;

               if (limbs[1 - body.reachLimbIndex].footGroundChecker.contactType == GroundCheckerContactType.GROUND)
                {
                    Vector3 legStickVector = limbs[body.reachLimbIndex].inputStickCamDirection;
                    // Uses the first contact of the support foot's first collision list as the
                    // ground normal.
                    Vector3 legNormal = limbs[1 - body.reachLimbIndex].footGroundChecker.contactCollisionInfoLists[0][0].normal;
                    Vector3 legProjectNormalV3 = Vector3.ProjectOnPlane(legNormal, Vector3.up).normalized;
                    // Flat ground has no horizontal normal part, so no slope term is added.
                    if (legProjectNormalV3 != Vector3.zero)
                    {
                        // A ground normal leans toward downhill, so its negated flat part points
                        // uphill. t is 1 for a stick pointing straight uphill, -1 downhill and 0
                        // across. Example: a 20 degree slope capped by an alignLegLandAngle of 15,
                        // stepping straight uphill, adds 15 × iSide to both legs.
                        float t = Vector3.Dot(legStickVector, -legProjectNormalV3);
                        float theta = Mathf.Min(body.alignLegLandAngle, Vector3.Angle(legNormal, Vector3.up));
                        float alignAngle = t * theta;
                        alignLegReachAngle += alignAngle * iSide;
                        alignLegSupportAngle += alignAngle * iSide;
                    }
                }

                limbs[body.reachLimbIndex].legPart.alignAngle = alignLegReachAngle;
                limbs[body.reachLimbIndex].footPart.alignAngle = alignLegReachAngle;
                limbs[1 - body.reachLimbIndex].legPart.alignAngle = alignLegSupportAngle;
                limbs[1 - body.reachLimbIndex].footPart.alignAngle = 0.0f;

                if (limbs[body.reachLimbIndex].attachPart != null)
                {
                    limbs[body.reachLimbIndex].attachPart.alignAngle = alignLegReachAngle;
                }

                if (limbs[1 - body.reachLimbIndex].attachPart != null)
                {
                    limbs[1 - body.reachLimbIndex].attachPart.alignAngle = 0.0f;
                }

                // The core rolls by the mean of the two leg angles.
                core.alignAngle = 0.5f * (leftLimb.legPart.alignAngle + rightLimb.legPart.alignAngle);
            }
            else
            {
                if ((leftLimb.alignStickMagDeltaRatio + rightLimb.alignStickMagDeltaRatio) < body.alignStickMagDeltaActivateThreshold)
                {
                    return;
                }

                float stickRatio = 0.5f * (limbs[0].inputStickRatio + limbs[1].inputStickRatio);
                // For unit sticks, linarity is 1 when they point opposite ways, 0.5 when
                // perpendicular and 0 when parallel. The legs get opposite signs, so the core
                // angle comes out 0.
                float linarity = Mathf.Clamp01((-0.5f * Vector3.Dot(limbs[0].inputStickCamVector, limbs[1].inputStickCamVector) + 0.5f));
                float alignLegSupportAnge = body.alignLegSupportAngleBase * stickRatio * linarity;

                for (int i = 0; i < 2; i++)
                {
                    CreatureLimbDefaultMotion limb = limbs[i];

                    limb.legPart.alignAngle = alignLegSupportAnge * (2 * i - 1);
                    limb.footPart.alignAngle = 0.0f;

                    if (limb.attachPart != null)
                    {
                        limb.attachPart.alignAngle = 0.0f;
                    }
                }

                core.alignAngle = 0.5f * (leftLimb.legPart.alignAngle + rightLimb.legPart.alignAngle);
            }
        }
        
        /// <summary>
        /// Poses the target skeleton: each part in partList is given the facing frame and its roll
        /// angle. The skeleton is then placed at the anchor part's ragdoll position before the
        /// force steps compare against it.
        /// </summary>
        private void AlignSkeletonFixedUpdate()
        {
            Vector3 alignUpDirection = Vector3.up;
            // right = up × target and forward = right × up, which flattens the target onto the
            // horizontal plane. Example: target (0,0,1) gives right (1,0,0) and forward (0,0,1).
            Vector3 alignRightDirection = Vector3.Cross(alignUpDirection, body.alignTargetDirection).normalized;
            Vector3 alignForwardDirection = Vector3.Cross(alignRightDirection, alignUpDirection).normalized;

            for (int i = 0; i < partList.Count; i++)
            {
                CreaturePartDefaultMotion part = partList[i];

                // The up vector is rolled about forward toward -right by alignAngle: 0 degrees
                // keeps up and 90 degrees gives -right. The part's alignLocalRotation is then
                // applied within that frame.
                part.skeleton.transformInfo.rotation =
                    Quaternion.LookRotation(alignForwardDirection, alignUpDirection *  Mathf.Cos(part.alignAngle * Mathf.Deg2Rad) + -alignRightDirection * Mathf.Sin(part.alignAngle * Mathf.Deg2Rad)) * part.alignLocalRotation;
            }

            SkeletonPart alignPart = skeleton.localSkeleton.GetPart(body.alignPartId);
            // The anchor part's skeleton position is first set to where its ragdoll part is, and
            // then Align is called with the same id.
            alignPart.transformInfo.position = ragdoll.localRagdoll.GetPart(body.alignPartId).position;

            skeleton.localSkeleton.Align(body.alignPartId);

            skeleton.localSkeleton.Draw(Color.white, 0.0f);
        }
        
        /// <summary>
        /// Measures how much free room the reaching foot has between its ragdoll position and its
        /// skeleton target. Both-limb and no-limb cases count as full room.
        /// </summary>
        private void AlignStrideFixedUpdate()
        {
            if (body.reachLimbIndex < 0 || body.reachLimbIndex >= 2)
            {
                body.alignStrideDistance = body.alignStrideDistanceMax;
                body.alignStrideRatio = body.alignStrideRatioMax;
                return;
            }

            Vector3 reachLegFootPartRagdollPosition = limbs[body.reachLimbIndex].ragdoll.footPart.position;

            RaycastHit hit;
            // The skeleton pose set in this tick gives the target. The ray is exactly as long as
            // the gap, ignores triggers, and hits only layers in alignStrideLayerMask.
            Vector3 reachLegFootPartSkeletonToRagdoll = skeleton.limbs[body.reachLimbIndex].footPart.transformInfo.position - limbs[body.reachLimbIndex].ragdoll.footPart.position;
            float reachLegFootPartSkeletonToRagdollMag = reachLegFootPartSkeletonToRagdoll.magnitude;
            Vector3 reachLegFootPartSkeletonToRagdollDir = reachLegFootPartSkeletonToRagdoll.normalized;

            if (Physics.Raycast(reachLegFootPartRagdollPosition, reachLegFootPartSkeletonToRagdollDir, out hit, reachLegFootPartSkeletonToRagdollMag, body.alignStrideLayerMask, QueryTriggerInteraction.Ignore))
            {
                body.alignStrideDistance = hit.distance;
                // Example: distance min 0.1, max 0.5 and a hit at 0.3 give t = 0.5, halfway
                // between the ratio bounds. Mathf.Lerp clamps t, so hits closer than the minimum
                // give alignStrideRatioMin.
                body.alignStrideRatio = Mathf.Lerp(body.alignStrideRatioMin, body.alignStrideRatioMax, (body.alignStrideDistance - body.alignStrideDistanceMin) / (body.alignStrideDistanceMax - body.alignStrideDistanceMin));
            }
            else
            {
                body.alignStrideDistance = body.alignStrideDistanceMax;
                body.alignStrideRatio = body.alignStrideRatioMax;
            }
        }
        
        /// <summary>
        /// Sets spring stiffness targets and force caps for alignment. Faster core spin moves the
        /// multiplier toward its max, and the horizontal target also scales with alignStrideRatio.
        /// </summary>
        private void AlignStringFixedUpdate()
        {
            float alignStringRatio = Mathf.Lerp(body.alignForceStringMultiplierMin, body.alignForceStringMultiplierMax, core.alignCoreAngularSpeedRatio);

            float alignHorizontalStringRatio = alignStringRatio * body.alignStrideRatio;
            float alignVerticalStringRatio = alignStringRatio;

            body.alignHorizontalForceStringTarget = body.alignHoritontalForceStringBase * alignHorizontalStringRatio;
            body.alignVerticalForceStringTarget = body.alignVerticalForceStringBase * alignVerticalStringRatio;
            // Each force cap is proportional to its stiffness target, not to the stiffness
            // currently in use.
            body.alignMaxHorizontalForce = body.alignMaxHorizontalForceBase * body.alignHorizontalForceStringTarget;
            body.alignMaxVerticalForce = body.alignMaxVerticalForceBase * body.alignVerticalForceStringTarget;
            // The stiffness in use moves toward its target by at most alignForceStringStep per
            // tick. Example: current 10, target 20 and step 2 give 12, and the target is reached
            // after five ticks.
            body.alignHorizontalForceString = Mathf.MoveTowards(body.alignHorizontalForceString, body.alignHorizontalForceStringTarget, body.alignForceStringStep);
            body.alignVerticalForceString = Mathf.MoveTowards(body.alignVerticalForceString, body.alignVerticalForceStringTarget, body.alignForceStringStep);
            body.alignTorqueString = body.alignTorqueStringBase;
        }

        /// <summary>
        /// Pulls each ragdoll part toward its skeleton pose. Each part's force is stored so that
        /// AlignBalanceFixedUpdate can cancel the sum.
        /// </summary>
        private void AlignForceAndTorqueFixedUpdate()
        {
            for (int i = 0; i < partList.Count; i++)
            {
                CreaturePartDefaultMotion part = partList[i];
                
                part.alignForce = CalculateAlignmentForce(part);
                // The torque comes from matching the ragdoll's forward and up axes to the
                // skeleton's.
                part.alignTorque = CalculateAlignmentDirection(part);
                
                part.ragdoll.AddForce(part.alignForce, ForceMode.Force);
                part.ragdoll.AddTorque(part.alignTorque, ForceMode.Force);
            }
        }

        /// <summary>
        /// Cancels the net align force across partList, weighted by mass. A fastened support foot,
        /// or a sloped ground contact, lets part or all of the horizontal share through, so the
        /// align forces can then move the whole body.
        /// </summary>
        private void AlignBalanceFixedUpdate()
        {
            Vector3 totalAlignForce = Vector3.zero;
            float totalMass = 0.0f;

            for (int i = 0; i < partList.Count; i++)
            {
                CreaturePartDefaultMotion part = partList[i];
                totalAlignForce += part.alignForce;
                totalMass += part.ragdoll.rigidbody.mass;
            }

            // Both multiplier targets are reset to 1 each tick, before the limb checks lower the
            // horizontal target.
            body.balanceForce = -totalAlignForce;
            body.balanceForceHorizontalMultiplierTarget = 1.0f;
            body.balanceForceVerticalMultiplierTarget = 1.0f;

            for (int i = 0; i < 2; i++)
            {
                CreatureLimbDefaultMotion limbReach = limbs[i];
                CreatureLimbDefaultMotion limbSupport = limbs[1 - i];

                // While any attachable holds a limb, the horizontal target stays 1.
                if (body.partAttachedTag) break;
                // Only a reaching or grabbing limb is checked, with its partner treated as
                // support. If both limbs qualify, the right limb's result overwrites the left's.
                if (limbReach.state != CreatureLimbDefaultMotionState.REACH && limbReach.state != CreatureLimbDefaultMotionState.GRAB) continue;

                if (limbSupport.state == CreatureLimbDefaultMotionState.IDLE)
                {
                    if (limbSupport.footGroundChecker.contactType == GroundCheckerContactType.GROUND)
                    {
                        // Example: a 15 degree ground angle with min 5 and max 25 gives (15 - 5) /
                        // 20 = 0.5. Flat ground gives 0.
                        float alignBalanceRatio = Mathf.Clamp01((Vector3.Angle(limbSupport.footGroundChecker.contactCollisionInfoLists[0][0].normal, Vector3.up) - body.alignBalanceLandAngleMin) / (body.alignBalanceLandAngleMax - body.alignBalanceLandAngleMin));

                        body.balanceForceHorizontalMultiplierTarget = 1.0f * alignBalanceRatio;
                    }
                }
                else if (limbSupport.state == CreatureLimbDefaultMotionState.FASTEN)
                {
                    body.balanceForceHorizontalMultiplierTarget = 0.0f;
                }
            }

            // The multipliers approach their targets by at most balanceForceMultiplierStep per
            // tick. The vertical target is always 1 here.
            body.balanceForceHorizontalMuptiplier = Mathf.MoveTowards(body.balanceForceHorizontalMuptiplier, body.balanceForceHorizontalMultiplierTarget, body.balanceForceMultiplierStep);
            body.balanceForceVerticalMultiplier = Mathf.MoveTowards(body.balanceForceVerticalMultiplier, body.balanceForceVerticalMultiplierTarget, body.balanceForceMultiplierStep);

            // Splits the counterforce into horizontal and vertical parts so that each part gets
            // its own multiplier.
            Vector3 totalBalanceForce = Vector3.ProjectOnPlane(body.balanceForce, Vector3.up) * body.balanceForceHorizontalMuptiplier + Vector3.Project(body.balanceForce, Vector3.up) * body.balanceForceVerticalMultiplier;
            for (int i = 0; i < partList.Count; i++)
            {
                CreaturePartDefaultMotion part = partList[i];
                // Each part takes its mass share. With both multipliers at 1, the shares add up to
                // the negated total align force, so the net align push is zero.
                part.ragdoll.AddForce(totalBalanceForce * (part.ragdoll.rigidbody.mass / totalMass));
            }
        }

        /// <summary>
        /// Compares ragdoll and skeleton positions separately in the horizontal plane and along up,
        /// each with its own stiffness and cap. A large vertical error therefore cannot use up the
        /// horizontal limit, or the reverse.
        /// </summary>
        private Vector3 CalculateAlignmentForce(CreaturePartDefaultMotion p)
        {
            Vector3 horizontalForce = PhysicsUtility.CalculateAlignmentForce(Vector3.ProjectOnPlane(p.ragdoll.position, Vector3.up), Vector3.ProjectOnPlane(p.skeleton.transformInfo.position, Vector3.up), Vector3.ProjectOnPlane(p.ragdoll.velocity, Vector3.up), body.alignHorizontalForceString, body.alignPredictTime);
            Vector3 verticalForce = PhysicsUtility.CalculateAlignmentForce(Vector3.Project(p.ragdoll.position, Vector3.up), Vector3.Project(p.skeleton.transformInfo.position, Vector3.up), Vector3.Project(p.ragdoll.velocity, Vector3.up), body.alignVerticalForceString, body.alignPredictTime);
            return Vector3.ClampMagnitude(horizontalForce, body.alignMaxHorizontalForce) + Vector3.ClampMagnitude(verticalForce, body.alignMaxVerticalForce);
        }

        /// <summary>
        /// Computes one torque from the full ragdoll and skeleton rotations and the ragdoll's
        /// angular velocity, capped at alignMaxTorqueBase.
        /// </summary>
        private Vector3 CalculateAlignmentTorque(CreaturePartDefaultMotion p)
        {
            Vector3 torque = PhysicsUtility.CalculateAlignmentTorque(p.ragdoll.transform.rotation, p.skeleton.transformInfo.rotation, p.ragdoll.angularVelocity, body.alignTorqueString, body.alignPredictTime);
            return Vector3.ClampMagnitude(torque, body.alignMaxTorqueBase);
        }

        /// <summary>
        /// Builds torque from two axis pairs, forward and up, which together fix an orientation.
        /// The sum is capped at alignMaxTorqueBase.
        /// </summary>
        private Vector3 CalculateAlignmentDirection(CreaturePartDefaultMotion p)
        {
            Vector3 forwardTorque = PhysicsUtility.CalculateAlignmentDirection(p.ragdoll.transform.forward, p.skeleton.transformInfo.forward, p.ragdoll.angularVelocity, body.alignTorqueString, body.alignPredictTime);
            Vector3 upTorque = PhysicsUtility.CalculateAlignmentDirection(p.ragdoll.transform.up, p.skeleton.transformInfo.up, p.ragdoll.angularVelocity, body.alignTorqueString, body.alignPredictTime);
            return Vector3.ClampMagnitude(forwardTorque + upTorque, body.alignMaxTorqueBase);
        }
        #endregion
        #endregion

		#region Step Calculation
		/// <summary>
		/// Inverse of StickToStep: finds the stick vector whose modeled step length and direction
		/// match stepGap. It uses the leg angles of the IDLE/REACH unit.
		/// </summary>
		public void StepToStick(Vector3 stepGap, out Vector2 stickVector)
		{
            CreatureDefaultMotionUnifiedUnit proneUnit = unitMatrix.rows[(int)CreatureLimbDefaultMotionState.IDLE].columns[(int)CreatureLimbDefaultMotionState.REACH] as CreatureDefaultMotionUnifiedUnit;

            float legJointGap = skeleton.leftLegJointToRightLegJointGap.magnitude;
            float footJointGap = skeleton.leftFootJointToLegJointGap.magnitude;

            Vector3 cameraForward = input.cameraForward;
            // Only the camera's yaw is used. A camera looking straight up or down falls back to
            // identity.
            Quaternion cameraRotation = Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized != Vector3.zero ? Quaternion.LookRotation(Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized, Vector3.up) : Quaternion.identity;

            float alignLegReachAngleBase = proneUnit.alignLegReachAngleBase * Mathf.Deg2Rad;
            float alignLegSupportAngleBase = proneUnit.alignLegSupportAngleBase * Mathf.Deg2Rad;

            // binary search
            float stickRatio = 0.5f;
            // The wanted length, including any vertical part of stepGap.
            float stepRatio = stepGap.magnitude;

            int iterationCount = 16;

            for (int i = 0; i < iterationCount; i++)
            {
                // Step model. Example: leg gap 0.3, foot gap 0.2, reach 30 degrees, support 10
                // degrees and ratio 1 give 0.2 × (0.5 + 0.174) + 0.3 × cos 20 degrees = 0.135 +
                // 0.282 = 0.417. A ratio of 0 gives just the leg gap.
                float foot = footJointGap * (Mathf.Sin(alignLegReachAngleBase * stickRatio) + Mathf.Sin(alignLegSupportAngleBase * stickRatio));
                float leg = legJointGap * Mathf.Cos((alignLegReachAngleBase - alignLegSupportAngleBase) * stickRatio);
                float step = foot + leg;

                // Binary search: the ratio starts at 0.5 and moves by 1/4, 1/8 and so on for 16
                // halvings. It stays inside about (0, 1) at a resolution near 1/131072, and it
                // lands on the right ratio only where the model's step grows with the ratio.
                stickRatio += ((step > stepRatio) ? -1.0f : 1.0f) / Mathf.Pow(2.0f, i + 2);
            }

            const float eps = 0.02f;
            // Inverse of the 0.02 dead zone in StickVectorToStickRatio. Example: 0.5 becomes 0.51,
            // and (0.51 - 0.02) / 0.98 gives 0.5 back.
            float calibratedRatio = stickRatio * (1.0f - eps) + eps;

            // Undoes the camera yaw. Only x and z are kept, so any vertical part of stepGap
            // shortens the stick.
            Vector3 resultVector = Quaternion.Inverse(cameraRotation) * stepGap.normalized * calibratedRatio;
            stickVector = new Vector2(resultVector.x, resultVector.z);
        }

        /// <summary>
        /// Predicts the step vector for a stick: its direction is the stick turned by the camera
        /// yaw, and its length comes from the same model StepToStick inverts. A zero stick gives a
        /// zero step.
        /// </summary>
        public void StickToStep(Vector2 stickVector, out Vector3 stepGap)
        {
            CreatureDefaultMotionUnifiedUnit proneUnit = unitMatrix.rows[(int)CreatureLimbDefaultMotionState.IDLE].columns[(int)CreatureLimbDefaultMotionState.REACH] as CreatureDefaultMotionUnifiedUnit;

            float legJointGap = skeleton.leftLegJointToRightLegJointGap.magnitude;
            float footJointGap = skeleton.leftFootJointToLegJointGap.magnitude;
            
            Vector3 cameraForward = input.cameraForward;
            
            Quaternion cameraRotation = Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized != Vector3.zero ? Quaternion.LookRotation(Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized, Vector3.up) : Quaternion.identity;
            
            const float eps = 0.02f;

            // Dead zone: stick lengths up to 0.02 give 0 and a length of 1 gives 1.
            float stickRatio = Mathf.Clamp01((stickVector.magnitude - eps) / (1.0f - eps));
            Vector3 proneStickCameraVector = cameraRotation * new Vector3(stickVector.x, 0.0f, stickVector.y);
            Vector3 proneStickDirection = proneStickCameraVector.normalized;
            
            // Both leg angles scale linearly with the stick ratio before the step length is
            // computed.
            float alignLegReachAngleBase = proneUnit.alignLegReachAngleBase * stickRatio * Mathf.Deg2Rad;
            float alignLegSupportAngleBase = proneUnit.alignLegSupportAngleBase * stickRatio * Mathf.Deg2Rad;

            float footJoint = footJointGap * (Mathf.Sin(alignLegReachAngleBase) + Mathf.Sin(alignLegSupportAngleBase));
            float legJoint = legJointGap * Mathf.Cos(alignLegReachAngleBase - alignLegSupportAngleBase);
            float proneJointGap = footJoint + legJoint;

            Vector3 proneImpactorMove = proneStickDirection * proneJointGap;

            stepGap = proneImpactorMove;
        }

        /// <summary>
        /// Predicts the facing vector and acceleration of a squat with both limbs reaching. It uses
        /// the REACH/REACH unit's support angle, scaled by how opposed the two sticks are.
        /// </summary>
        public void StickToSquat(Vector2 leftStickVector, Vector2 rightStickVector, out Vector3 squatFacingVector, out Vector3 squatAccelerationVector)
        {
            CreatureDefaultMotionUnifiedUnit proneUnit = unitMatrix.rows[(int)CreatureLimbDefaultMotionState.REACH].columns[(int)CreatureLimbDefaultMotionState.REACH] as CreatureDefaultMotionUnifiedUnit;

            float legJointGap = skeleton.leftLegJointToRightLegJointGap.magnitude;
            float footJointGap = skeleton.leftFootJointToLegJointGap.magnitude;

            Vector3 cameraForward = input.cameraForward;

            Quaternion cameraRotation = Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized != Vector3.zero ? Quaternion.LookRotation(Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized, Vector3.up) : Quaternion.identity;
            
            const float eps = 0.02f;

            float leftStickRatio = Mathf.Clamp01((leftStickVector.magnitude - eps) / (1.0f - eps));
            float rightStickRatio = Mathf.Clamp01((rightStickVector.magnitude - eps) / (1.0f - eps));
            Vector3 leftProneStickCameraVector = cameraRotation * new Vector3(leftStickVector.x, 0.0f, leftStickVector.y);
            Vector3 rightProneStickCameraVector = cameraRotation * new Vector3(rightStickVector.x, 0.0f, rightStickVector.y);

            float stickRatio = 0.5f * (leftStickRatio + rightStickRatio);
            // The same linarity as in AlignAngleFixedUpdate: opposite sticks give 1 and parallel
            // sticks 0. It is also scaled by the mean stick ratio.
            float linarity = Mathf.Clamp01(-0.5f * Vector3.Dot(leftProneStickCameraVector, rightProneStickCameraVector) + 0.5f);

            float alignLegSupportAngleBase = proneUnit.alignLegSupportAngleBase * stickRatio * linarity * Mathf.Deg2Rad;

            Vector3 totalProneStickCameraVector = Vector3.ClampMagnitude(leftProneStickCameraVector + rightProneStickCameraVector, 1.0f);

            // Facing length is half the leg gap plus one foot's sine term, so sticks that are idle
            // or parallel give just half the leg gap.
            float footJoint = footJointGap * Mathf.Sin(alignLegSupportAngleBase);
            float legJoint = 0.5f * legJointGap;
            float proneJointGap = footJoint + legJoint;

            Vector3 totalProneStickCameraFacingVector = Vector3.zero;
            // A dot product of 1 or more happens only when the sticks point the same way and their
            // lengths multiply to at least 1, for example both fully forward. Otherwise, a left
            // stick pushed left and a right stick pushed right both turn into camera forward.
            if (Vector3.Dot(leftProneStickCameraVector, rightProneStickCameraVector) >= 1.0f)
            {
                totalProneStickCameraFacingVector = Vector3.ClampMagnitude(leftProneStickCameraVector.normalized + rightProneStickCameraVector.normalized, 1.0f);
            }
            else
            {
                // The left stick is turned +90 degrees and the right -90 degrees about up, so
                // sticks pushed apart both end up on one shared facing direction.
                totalProneStickCameraFacingVector = Quaternion.AngleAxis(90.0f, Vector3.up) * leftProneStickCameraVector + Quaternion.AngleAxis(-90.0f, Vector3.up) * rightProneStickCameraVector;
                totalProneStickCameraFacingVector = totalProneStickCameraFacingVector.normalized;
            }

            squatFacingVector = totalProneStickCameraFacingVector * proneJointGap;
            // The acceleration is the plain stick sum, clamped to length 1.
            squatAccelerationVector = totalProneStickCameraVector;
        }

        /// <summary>
        /// Inverse of StickToSquat: splits a facing vector and an acceleration into left and right
        /// stick vectors. Each stick is half the acceleration, offset sideways in opposite
        /// directions.
        /// </summary>
        public void SquatToStick(Vector3 squatFacingVector, Vector3 squatAccelerationVector, out Vector2 leftStickVector, out Vector2 rightStickVector)
        {
            CreatureDefaultMotionUnifiedUnit proneUnit = unitMatrix.rows[(int)CreatureLimbDefaultMotionState.REACH].columns[(int)CreatureLimbDefaultMotionState.REACH] as CreatureDefaultMotionUnifiedUnit;

            float legJointGap = skeleton.leftLegJointToRightLegJointGap.magnitude;
            float footJointGap = skeleton.leftFootJointToLegJointGap.magnitude;

            Vector3 cameraForward = input.cameraForward;
            Quaternion cameraRotation = Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized != Vector3.zero ? Quaternion.LookRotation(Vector3.ProjectOnPlane(cameraForward, Vector3.up).normalized, Vector3.up) : Quaternion.identity;

            Vector3 totalProneStickCameraVector = squatAccelerationVector.normalized;
            float magnitude = squatAccelerationVector.magnitude;
            Vector3 totalProneStickCameraFacingVector = squatFacingVector.normalized;
            // Recovers the support angle from the facing length. The clamp makes lengths at or
            // below half the leg gap give 0, and lengths past half the leg gap plus the foot gap
            // give 90 degrees.
            float alignLegSupportAngleBase = Mathf.Asin(Mathf.Clamp01((squatFacingVector.magnitude - 0.5f * legJointGap) / (footJointGap))) ;

            Vector3 leftProneStickCameraVector = Vector3.zero;
            Vector3 rightProneStickCameraVector = Vector3.zero;
            // Partial acceleration is solved by search. An acceleration of length 0.999 or more
            // takes the direct branch below.
            if (magnitude < 0.999f)
            {
                Vector3 squatAccelerationVectorEven = squatAccelerationVector / 2.0f;
                // up × facing points to the right of the facing. Example: facing (0,0,1) gives
                // (1,0,0), so the left stick is shifted left and the right stick right.
                Vector3 orthogonal = Vector3.Cross(Vector3.up, totalProneStickCameraFacingVector).normalized;

                // binary search
                float stickRatio = 0.5f;

                int iterationCount = 16;

                for (int i = 0; i < iterationCount; i++)
                {
                    Vector3 orthogonalPart = orthogonal * stickRatio;
                    // For left = e - o·s and right = e + o·s, dot(left, right) = |e|² - s²,
                    // because the cross terms cancel. This is therefore the squat model's
                    // linarity, left unclamped, times the mean stick ratio. The search adjusts s
                    // until the modeled angle matches the recovered one.
                    float angle = proneUnit.alignLegSupportAngleBase * Mathf.Deg2Rad * (-0.5f * (squatAccelerationVectorEven.sqrMagnitude - orthogonalPart.sqrMagnitude) + 0.5f) * (0.5f * (CameraStickVectorToStickRatio(-orthogonalPart + squatAccelerationVectorEven) + CameraStickVectorToStickRatio(orthogonalPart + squatAccelerationVectorEven)));
                    stickRatio += ((angle > alignLegSupportAngleBase) ? -1.0f : 1.0f) / Mathf.Pow(2.0f, i + 2);
                }

                leftProneStickCameraVector = -orthogonal * stickRatio + squatAccelerationVectorEven;
                rightProneStickCameraVector = orthogonal * stickRatio + squatAccelerationVectorEven;
            }
            else
            {
                Vector3 orthogonal = Vector3.Cross(Vector3.up, totalProneStickCameraFacingVector).normalized;
                // With full acceleration, the sideways offset is twice the recovered angle divided
                // by the unit's support angle in radians.
                Vector3 orthogonalPart = orthogonal * (alignLegSupportAngleBase * 2.0f) / (proneUnit.alignLegSupportAngleBase * Mathf.Deg2Rad);

                leftProneStickCameraVector = -orthogonalPart + totalProneStickCameraVector;
                rightProneStickCameraVector = orthogonalPart + totalProneStickCameraVector;
            }

            // Undoes the camera yaw. Each stick keeps x and z.
            Vector3 leftFootStickVector = Quaternion.Inverse(cameraRotation) * leftProneStickCameraVector;
            Vector3 rightFootStickVector = Quaternion.Inverse(cameraRotation) * rightProneStickCameraVector;

            leftStickVector = new Vector2(leftFootStickVector.x, leftFootStickVector.z);
            rightStickVector = new Vector2(rightFootStickVector.x, rightFootStickVector.z);
        }
        #endregion

		#region Reach Drop Prediction
        /// <summary>
        /// For an idle limb, returns the landing raycast's hit point and true when the limb's land
        /// raycast found ground. Otherwise it returns the current ragdoll foot position and false.
        /// </summary>
        public bool GetIdleDropPrediction(int creatureLimbIndex, out Vector3 creatureLimbDropDestination)
		{
			CreatureLimbDefaultMotion limb = limbs[creatureLimbIndex];
			
			if(limb.landRayCastHitTag)
			{
                // 足場が見つかった場合
				
				creatureLimbDropDestination = limb.landRaycastHit.point;
				return true;
			}
			else
			{
                // 足場が見つかない場合
				
				creatureLimbDropDestination = limb.ragdoll.footPart.position;
				return false;
			}
		}
		
		/// <summary>
		/// For a reaching limb, uses the same land raycast result and the same current-foot
		/// fallback as the idle prediction.
		/// </summary>
		public bool GetReachDropPrediction(int creatureLimbIndex, out Vector3 creatureLimbDropDestination)
		{
			CreatureLimbDefaultMotion limb = limbs[creatureLimbIndex];

			if (limb.landRayCastHitTag)
			{
                // 足場が見つかった場合

                creatureLimbDropDestination = limb.landRaycastHit.point;
                return true;
			}
			else
			{
                // 足場が見つかない場合
				
				creatureLimbDropDestination = limb.ragdoll.footPart.position;
				return false;
			}
		}

        /// <summary>
        /// Dead zone: a stick length of 0.02 or less gives 0. Example: 0.51 gives 0.5, and lengths
        /// of 1 or more give 1.
        /// </summary>
        public float StickVectorToStickRatio(Vector2 stickVector)
        {
            const float eps = 0.02f;
            return Mathf.Clamp01((stickVector.magnitude - eps) / (1.0f - eps));
        }

        /// <summary>
        /// Same mapping as StickVectorToStickRatio, but it takes the full 3D length of a
        /// camera-space vector.
        /// </summary>
        public float CameraStickVectorToStickRatio(Vector3 cameraStickVector)
        {
            const float eps = 0.02f;
            return Mathf.Clamp01((cameraStickVector.magnitude - eps) / (1.0f - eps));
        }
        #endregion

        #region Motion Info
        /// <summary>
        /// Integer form of the combined flags from GetMotionInfo.
        /// </summary>
        public override int GetMotionInfoIntegate()
        {
            return (int)GetMotionInfo();
        }

        /// <summary>
        /// Combines flags with bitwise OR. Idle/idle gives IDLE, idle with one reach gives STEP,
        /// and reach/reach gives SQUAT. Any FASTEN or GRAB state leaves NONE.
        /// </summary>
        public override CreatureMotionInfo GetMotionInfo()
        {
            List<CreatureMotionInfo> motionInfoList = new List<CreatureMotionInfo>();
            
            if (leftLimb.state == CreatureLimbDefaultMotionState.IDLE && rightLimb.state == CreatureLimbDefaultMotionState.IDLE)
            {
                motionInfoList.Add(CreatureMotionInfo.IDLE);
            }
            
            if ((leftLimb.state == CreatureLimbDefaultMotionState.IDLE && rightLimb.state == CreatureLimbDefaultMotionState.REACH) || (leftLimb.state == CreatureLimbDefaultMotionState.REACH && rightLimb.state == CreatureLimbDefaultMotionState.IDLE))
            {
                motionInfoList.Add(CreatureMotionInfo.STEP);
            }
            
            if (leftLimb.state == CreatureLimbDefaultMotionState.REACH && rightLimb.state == CreatureLimbDefaultMotionState.REACH)
            {
                motionInfoList.Add(CreatureMotionInfo.SQUAT);
            }

            // SLIDE comes on top of SQUAT. Example: both limbs reaching with an accHVector of
            // length 0.5 gives SQUAT | SLIDE, while 0.2 or less gives SQUAT alone.
            if (leftLimb.state == CreatureLimbDefaultMotionState.REACH && rightLimb.state == CreatureLimbDefaultMotionState.REACH && body.accHVector.magnitude > 0.2f)
            {
                motionInfoList.Add(CreatureMotionInfo.SLIDE);
            }

            CreatureMotionInfo result = CreatureMotionInfo.NONE;
            for (int i = 0; i < motionInfoList.Count; i++)
            {
                result |= motionInfoList[i];
            }

            return result;
        }
        #endregion
    }
}
