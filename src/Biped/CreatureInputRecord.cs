/*
 * Records the creature's stick input into a timeline that stores only changes, and reads such
 * timelines back by tick. CreatureInputRecord flips recording when R is released during Tick. Each
 * new take starts a fresh SequenceInput with ticks relative to its start, and stopping writes it
 * out as JSON. GetInput scans forward from a remembered index, so lookups need non-decreasing
 * ticks until Rewind. CreatureInput holds the two limb input objects and exposes button and stick
 * shortcuts plus single-stand frame counts.
 */
using System;
using System.IO;
using UnityEngine;

namespace Biped
{
    [System.Serializable]
    public class SequenceInput
    {
        /// <summary>
        /// GetInput assumes ascending tickID order, which holds when AddInput receives increasing
        /// ticks.
        /// </summary>
        public System.Collections.Generic.List<SequenceInputInfo> infos;

        /// <summary>
        /// Holds the tick of the last stored change, not of the last recorded tick.
        /// </summary>
        public int maxTick;

        public SequenceInput()
        {
            infos = new System.Collections.Generic.List<SequenceInputInfo>();
        }

        public void AddInput(int tick, Vector2 left, Vector2 right)
        {
            SequenceInputInfo info = default(SequenceInputInfo);
            info.tickID = tick;
            info.leftInput = left;
            info.rightInput = right;
            
            if (infos.Count == 0)
            {
                infos.Add(info);
                maxTick = info.tickID;
            }
            
            // On the first call this compares the entry with itself, so it is not stored twice.
            // Inputs at ticks 0, 1 and 2 with unchanged sticks and a change at tick 3 store
            // entries for 0 and 3 only.
            SequenceInputInfo lastInfo = infos[infos.Count - 1];
            if (lastInfo.leftInput != left || lastInfo.rightInput != right)
            {
                infos.Add(info);
                maxTick = info.tickID;
            }
        }

        /// <summary>
        /// Because it is private, JsonUtility does not write it, so playback starts at entry 0 on
        /// any new or loaded object.
        /// </summary>
        private int lastIndex = 0;

        /// <summary>
        /// Returns the last entry whose tickID is at most tick; with entries at 0 and 3, tick 2
        /// gives entry 0 and tick 5 gives entry 3. A tick before the current position returns the
        /// current entry, because the scan never moves back. The list must be non-empty, and the
        /// result is always true.
        /// </summary>
        public bool GetInput(int tick, out SequenceInputInfo info)
        {
            for (int i = lastIndex + 1; i < infos.Count; i++)
            {
                if (infos[i].tickID > tick)
                {
                    break;
                }
                lastIndex++;
            }
            info = infos[lastIndex];
            return true;
        }
        
        /// <summary>
        /// Must be called before replaying a sequence from its start.
        /// </summary>
        public void Rewind()
        {
            lastIndex = 0;
        }
    }
}

namespace Biped
{
    /// <summary>
    /// 设备输入的整理
    /// </summary>
    public class CreatureInput : EntityLogicComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_CreatureInput;
            }
        }

        [NonSerialized]
        public int[] StickIdleFrame = new int[2];
        [NonSerialized]
        public int[] StickActivatedFrame = new int[2];

        private bool xinputEnable;

        public int LeftSingleStandFrame
        {
            get
            {
                // Positive only when StickIdleFrame[0] and StickActivatedFrame[1] are both
                // positive, and then it is the smaller one: 10 and 4 give 4.
                if(StickIdleFrame[0] > 0 && StickActivatedFrame[1] > 0)
                {
                    return Math.Min(StickActivatedFrame[1], StickIdleFrame[0]);
                }
                return 0;
            }
        }
        public int RightSingleStandFrame
        {
            get
            {
                if(StickIdleFrame[1] > 0 && StickActivatedFrame[0] > 0)
                {
                    return Math.Min(StickActivatedFrame[0], StickIdleFrame[1]);
                }
                return 0;
            }
        }

        public Vector3 cameraForward;
        public Vector3 cameraUp;

        public CreatureLimbInput leftLimb;
        public CreatureLimbInput rightLimb;
        public CreatureLimbInput[] limbs;

        public int IdleFrame;
        public int ActivatedFrame;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            inputDevice = GetComponent<EntityInputDevice>();
            leftLimb = new CreatureLimbInput();
            rightLimb = new CreatureLimbInput();

            // The array holds the same objects as leftLimb and rightLimb, so writing through
            // either reaches the same history.
            limbs = new CreatureLimbInput[2] { leftLimb, rightLimb };

            cameraForward = Vector3.forward;
            cameraUp = Vector3.up;
            inputEnable = true;
        }

        //输入使能
        public bool inputEnable
        {
            get { return xinputEnable; }
            set
            {
                xinputEnable = value;
            }
        }

        public EntityInputDevice inputDevice;

        public override void Tick(int tickID)
        {
        }

        public bool LeftButtonOne
        {
            get { return leftLimb.ButtonOnePress; }
        }

        public bool RightButtonOne
        {
            get { return rightLimb.ButtonOnePress; }
        }

        /// <summary>
        /// Returns the raw analog value rather than the thresholded state that the ButtonOne
        /// properties use.
        /// </summary>
        public float LeftButtonTwo
        {
            get { return leftLimb.info.buttonTwo; }
        }

        public float RightButtonTwo
        {
            get { return rightLimb.info.buttonTwo; }
        }
        
        public Vector2 LeftStick
        {
            get { return leftLimb.info.stick; }
        }

        public Vector2 RightStick
        {
            get { return rightLimb.info.stick; }
        }
    }
    
    public class CreatureInputRecord : CreatureComponent
    {
        public bool record = false;
        
        private SequenceInput recordInput;

        private CreatureInput creatureInput;

        //记录前一帧save输入，如果从true变成false则储存当前记录，从false变成true则开始记录
        bool lastRecord = false;
        
        /// <summary>
        /// The tick when recording began; subtracting it makes the stored ticks relative, so a take
        /// started at TickID 1200 stores tick 1203 as 3.
        /// </summary>
        int lastTick = 0;

        private void Awake()
        {
            recordInput = new SequenceInput();
        }
        
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_InputRecord; }
        }

        public string filename = "";
        
        public override void Tick(int tickID)
        {
            base.Tick(tickID);

            // Fetched lazily, because creature.input may not be ready on earlier ticks.
            if (creatureInput == null)
            {
                creatureInput = creature.input;
            }

            if (creatureInput == null)
                return;

            if (Input.GetKeyUp(KeyCode.R))
            {
                record = !record;
            }

            // Acts only when record changes, so the start and save steps run once per toggle.
            if (lastRecord != record)
            {
                if (record)
                {
                    lastTick = TimeCounter.TickID;
                    recordInput = new SequenceInput();
                }
                else
                {
                    // Turning recording off writes the file; each new take starts a fresh
                    // recorded list.
                    SaveRecordInput();
                }
                lastRecord = record;
            }

            if (record)
            {
                recordInput.AddInput(TimeCounter.TickID - lastTick, creatureInput.LeftStick, creatureInput.RightStick);
            }
        }

        public void SaveRecordInput()
        {
            // StreamWriter does not create missing directories and overwrites any existing file at
            // this path.
            string path = Path.Combine(Application.dataPath + "/Resources/InputRecord/", filename);
            // JsonUtility writes only the public fields, infos and maxTick.
            string json = JsonUtility.ToJson(recordInput);
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.Write(json);
            }
        }
    }
}
