/*
 * Drives a boat's client-side feedback from NiceBoat's sync fields: plate UV scrolling, plate
 * model heading, scale tremble with controller vibration, stomp VFX and bump sound. Stomps and
 * bumps are detected when a sync tick is greater than the value stored in the previous frame, so
 * RecordUpdate must run after every other step in Update. UV scrolling and rotation run only while
 * the plate rigidbody is tagged "Boat/Inflated" and the synced state is ACTIVATE. History
 * properties smooth the heading over recent frames.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class NiceBoatEffect : MonoBehaviour
    {
        [Header("Stomp Vibration")]
        public float stompVibrationLeftMotorIntensity = 0f;

        [Header("Stomp VFX")]
        public VFXTrigger vfxTrigger;
        [NonSerialized]
        public NiceBoat niceBoat;
        [NonSerialized]
        public SimpleDisplayScaleTremble plateScaleTremble;
        [NonSerialized]
        public SimpleDisplayScaleTremble baseScaleTremble;
        [NonSerialized]
        public Transform plateGraphicsTrans;
        [NonSerialized]
        public Transform plateModelTrans;
        [NonSerialized]
        public MeshRenderer plateModelRenderer;
        [NonSerialized]
        public Transform baseGraphicsTrans;

        [NonSerialized]
        public int bumpTickRecord;
        [NonSerialized]
        public int driveStompTickRecord;

        [NonSerialized]
        public float uvSpeedY;
        [NonSerialized]
        public float uvOffsetY;
        [NonSerialized]
        public MaterialPropertyBlock plateModelPropertyBlock;

        [Header("UV")]
        [NonSerialized]
        public string uvOffsetYName = "_UVOffsetY";
        [NonSerialized]
        public float uvSpeedMax = 0.5f;//forceRatio max
        [NonSerialized]
        public float uvSpeedStep = 0.01f;//movetoward
        [NonSerialized]
        public float uvBoatProjSpeedMin = 0.8f;
        [NonSerialized]
        public float uvBoatProjSpeedMax = 4f;

        [Header("Rotate")]
        [NonSerialized]
        public float rotateAngleLerp = 0.1f;
        [NonSerialized]
        public float rotateSpeedProjThreshold = 0.2f;
        [NonSerialized]
        public Quaternion plateModelBaseLocalRotation = Quaternion.identity;
        /// <summary>
        /// Holds the last 12 projected velocity vectors, which RotationUpdate averages to smooth
        /// the heading.
        /// </summary>
        [NonSerialized]
        public RecordHistoryProperty<Vector3> boatVelocityDirectionHistoryProperty = new RecordHistoryProperty<Vector3>(12, Vector3.zero);
        [NonSerialized]
        public RecordHistoryProperty<Vector3> boatDriveDirectionHistoryProperty = new RecordHistoryProperty<Vector3>(32, Vector3.zero);

        [Header("Bump Vibration")]
        public float bumpVibrationLeftMotorIntensity = 0.2f;
        public float bumpVibrationRightMotorIntensity = 1.0f;
        public int bumpVibrationFrame = 8;
        public float stompVibrationRightMotorIntensity = 0.4f;
        public int stompVibrationFrame = 4;

        [Header("Bump Sound")]
        [NonSerialized]
        public string bumpSound = "Play_obj_boat_bump";

        [NonSerialized]
        public string bumpSoundSpeedRTPC = "Boat_Bump_Speed";

        /// <summary>
        /// Setting this pushes a new entry into the history, and getting it returns the latest one.
        /// </summary>
        public Vector3 boatVelocityDirection
        {
            get
            {
                return boatVelocityDirectionHistoryProperty.Value;
            }
            set
            {
                boatVelocityDirectionHistoryProperty.Value = value;
            }
        }

        public Vector3 boatDriveDirection
        {
            get
            {
                return boatDriveDirectionHistoryProperty.Value;
            }
            set
            {
                boatDriveDirectionHistoryProperty.Value = value;
            }
        }

        void Awake()
        {
            niceBoat = GetComponent<NiceBoat>();
            // Replaces any inspector-assigned vfxTrigger with the one on this GameObject;
            // StompVFXUpdate skips its work when none is found.
            vfxTrigger = GetComponent<VFXTrigger>();
            // The chained Find calls throw if Graphics, Inner or Outer is missing, because Find
            // returns null for an absent child.
            plateGraphicsTrans = transform.Find("Graphics").Find("Inner");
            baseGraphicsTrans = transform.Find("Graphics").Find("Outer");
            plateScaleTremble = plateGraphicsTrans.GetComponent<SimpleDisplayScaleTremble>();

            plateModelTrans = plateGraphicsTrans.Find("Model");
            // The model's starting local rotation is kept so that the yaw computed later is
            // applied on top of it.
            plateModelBaseLocalRotation = plateModelTrans.localRotation;
            plateModelRenderer = plateModelTrans.GetComponent<MeshRenderer>();

            baseScaleTremble = baseGraphicsTrans.GetComponent<SimpleDisplayScaleTremble>();
            // One property block is reused every frame instead of allocating a new one.
            plateModelPropertyBlock = new MaterialPropertyBlock();
        }

        void Update()
        {
            // These null checks come before IsInit because every later step reads limbChecker data
            // and plateRig.
            if(niceBoat == null|| niceBoat.limbChecker == null|| niceBoat.limbChecker.limbEnterList == null)
            {
                return;
            }

            if(!niceBoat.IsInit())
            {
                return;
            }

            UVUpdate();
            RotationUpdate();
            ScaleUpdate();
            StompVFXUpdate();
            SoundUpdate();
            RecordUpdate();
            
        }

        void UVUpdate()
        {
            if (!niceBoat)
            {
                return;
            }
            if (!niceBoat.plateRig.CompareTag("Boat/Inflated"))
            {
                return;
            }
            if(niceBoat.syncState != NiceBoatState.ACTIVATE)
            {
                return;
            }

            // Measures speed across the plane normal to the submerge direction, so motion along
            // that direction does not scroll the UVs.
            float projBoatSpeed = (Vector3.ProjectOnPlane(niceBoat.syncPlateRigVelocity, niceBoat.syncSubmergeDirection)).magnitude;
            // Maps speed from the 0.8 to 4 range onto 0 to 1. A speed of 2.4 gives (2.4-0.8)/3.2 =
            // 0.5 and a target UV speed of 0.25; speeds below 0.8 give 0.
            float forceRatio = Mathf.Clamp01((projBoatSpeed - uvBoatProjSpeedMin)
                /(uvBoatProjSpeedMax-uvBoatProjSpeedMin));

            // The speed moves 0.01 per frame whatever the frame time, so going from 0 to 0.5 takes
            // 50 frames.
            uvSpeedY = Mathf.MoveTowards(uvSpeedY, forceRatio * uvSpeedMax, uvSpeedStep);

            // The offset keeps growing while the boat moves and is never wrapped.
            uvOffsetY += (uvSpeedY * TimeCounter.DeltaTime);
            // The current block is read first so that other properties already set on the renderer
            // are kept.
            plateModelRenderer.GetPropertyBlock(plateModelPropertyBlock);
            plateModelPropertyBlock.SetFloat(uvOffsetYName, uvOffsetY);
            plateModelRenderer.SetPropertyBlock(plateModelPropertyBlock);
        }

        void RotationUpdate()
        {
            if (!niceBoat)
            {
                return;
            }
            if (!niceBoat.plateRig.CompareTag("Boat/Inflated"))
            {
                return;
            }
            if (niceBoat.syncState != NiceBoatState.ACTIVATE)
            {
                return;
            }

            Vector3 currBoatVelocityDirection = Vector3.ProjectOnPlane(niceBoat.syncPlateRigVelocity,niceBoat.syncSubmergeDirection);
            float projBoatSpeed = (Vector3.ProjectOnPlane(niceBoat.syncPlateRigVelocity, niceBoat.syncSubmergeDirection)).magnitude;

            // Each frame's drive direction is pushed into the history and then averaged over its
            // entries.
            boatDriveDirection = niceBoat.syncDriveDirection;
            Vector3 currBoatDriveDirection = Vector3.zero;
            for(int tempI = 0; tempI < boatDriveDirectionHistoryProperty.Count;tempI++)
            {
                currBoatDriveDirection += boatDriveDirectionHistoryProperty.PrevValue(tempI);
            }
            currBoatDriveDirection /= (float)boatDriveDirectionHistoryProperty.Count;

            // The average uses raw velocity vectors, not unit vectors, so faster frames weigh
            // more: (2,0,0) and (0,0,1) average to (1,0,0.5).
            boatVelocityDirection = currBoatVelocityDirection;
            Vector3 avgBoatVelocityDirection = Vector3.zero;
            for (int tempI = 0; tempI < boatVelocityDirectionHistoryProperty.Count; tempI++)
            {
                avgBoatVelocityDirection += boatVelocityDirectionHistoryProperty.PrevValue(tempI);
            }
            avgBoatVelocityDirection /= (float)boatVelocityDirectionHistoryProperty.Count;


            // At or below 0.2 units of projected speed the model keeps its last heading, so a boat
            // that is nearly still does not spin.
            if (projBoatSpeed > rotateSpeedProjThreshold)
            {
                // Builds a rotation that faces the average velocity and then expresses it in the
                // Inner transform's local space. Only the yaw is kept so the model stays level
                // with the plate; the base rotation is added back, and each frame closes 10% of
                // the remaining angle.
                Quaternion platModelDestRotation = Quaternion.LookRotation(avgBoatVelocityDirection, niceBoat.plateRig.transform.up);
                Quaternion rotationQuaternion = Quaternion.Inverse(plateGraphicsTrans.rotation)*platModelDestRotation;
                rotationQuaternion.eulerAngles = new Vector3(0,rotationQuaternion.eulerAngles.y,0);
                rotationQuaternion *= plateModelBaseLocalRotation;
                Quaternion llocalRot = Quaternion.Slerp(plateModelTrans.localRotation, rotationQuaternion, rotateAngleLerp);
                plateModelTrans.localRotation = llocalRot;
            }
        }

        void ScaleUpdate()
        {
            if (!niceBoat)
            {
                return;
            }
            // The tremble and vibration happen only while NiceBoat reports bumpForceTag.
            if(!niceBoat.bumpForceTag)
            {
                return;
            }
            if (!niceBoat.plateRig.gameObject.CompareTag("Boat/Inflated"))
            {
                return;
            }
            // A synced stomp tick newer than the one stored in the previous frame counts as one
            // new stomp.
            if(niceBoat.syncDriveStompTick > driveStompTickRecord)
            {
                plateScaleTremble.Tremble();

                // A negative id, -1 by default in the net state, means no creature is sensed, so
                // no vibration is sent.
                if(niceBoat.syncSenseCreatureEntityID >=0)
                {
                    EntityID id = new EntityID { id = (uint)(niceBoat.syncSenseCreatureEntityID) };
                    Creature c = ECS.Current.GetEntityComponent(id, EntityComponentType.ECT_Creature) as Creature;
                    if(c)
                    {
                        if(c.vibration)
                        {
                            // Both motors run for stompVibrationFrame frames; the left motor's
                            // intensity defaults to 0.
                            c.vibration.Vibrate(stompVibrationFrame,stompVibrationLeftMotorIntensity,stompVibrationFrame,stompVibrationRightMotorIntensity,VibrationPriority.MEDIUM);
                        }
                        
                    }
                }
            }
        }

        void StompVFXUpdate()
        {
            if (!niceBoat)
            {
                return;
            }
            if (!vfxTrigger)
            {
                return;
            }
            if (!niceBoat.plateRig.gameObject.CompareTag("Boat/Inflated"))
            {
                return;
            }
            // Uses the same stomp test as ScaleUpdate but without the bumpForceTag check, so the
            // VFX can play without a tremble.
            if (niceBoat.syncDriveStompTick > driveStompTickRecord)
            {
                vfxTrigger.PlayEffect();
            }
        }

        void SoundUpdate()
        {
            if (!niceBoat)
            {
                return;
            }

            if (niceBoat.syncBumpTick > bumpTickRecord)
            {
                // The RTPC is set before the sound plays so that the new bump starts with the
                // synced bump ratio.
                MonoSingleton<SoundManager>.Instance.SetSoundRTPC(bumpSoundSpeedRTPC, niceBoat.syncBumpRatio, niceBoat.plateRig.gameObject);
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(bumpSound, niceBoat.plateRig.gameObject);
            }
        }

        void RecordUpdate()
        {
            // niceBoat is not checked here because Update has already returned earlier when it is
            // null.
            bumpTickRecord = niceBoat.syncBumpTick;
            driveStompTickRecord = niceBoat.syncDriveStompTick;
        }
    }
}
