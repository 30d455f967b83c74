/*
 * Records, stores and replays rigidbody state per simulation tick for debugging. PhyState
 * describes one body, PhyFullState groups the bodies of one tick, and PhyHistoryFullState is a
 * list of ticks whose position equals its tickID. The whole history serialises to JSON with
 * Newtonsoft. ECSDebugContext owns the recorded history and one loaded from a compare file. It
 * saves on request, sets bodies back to a recorded tick, and draws a chosen tick as trigger box
 * colliders under two root GameObjects.
 */
using Biped;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Biped
{
    [System.Serializable]
    public class PhyState
    {
        /// <summary>
        /// Excluded from JSON, so states loaded from a file have no reference and cannot drive
        /// Rollback or UpdatePhyState matching.
        /// </summary>
        [JsonIgnore]
        public GameObject reference;
        public string name { get; set; }
        public int colliderBox { get; set; }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 position { get; set; }

        public Quaternion quaternion { get; set; }
        public Vector3 scale { get; set; }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
    }

    [System.Serializable]
    public class PhyFullState
    {
        public int tickID { get; set; }
        public List<PhyState> phyStates { get; set; }

        public PhyFullState(int _tickID)
        { 
            tickID = _tickID;
            phyStates = new List<PhyState>();
        }

        /// <summary>
        /// Matches by GameObject reference: an existing entry for the same object is replaced,
        /// otherwise the state is appended. Through this method each object appears at most once
        /// per tick.
        /// </summary>
        public void UpdatePhyState(PhyState phyState)
        {
            for (int i = 0; i < phyStates.Count; i++)
            {
                if (phyState.reference == phyStates[i].reference)
                {
                    phyStates[i] = phyState;
                    return;
                }
            }

            phyStates.Add(phyState);
        }
    }

    [System.Serializable]
    public class PhyHistoryFullState
    { 
        public List<PhyFullState> fullStates { get; set; }

        public PhyHistoryFullState()
        {
            fullStates = new List<PhyFullState>();
        }

        /// <summary>
        /// The list index is the tickID because AddFullState numbers each tick by the list count.
        /// Out-of-range or negative ids return null.
        /// </summary>
        public PhyFullState GetFullState(int tickID)
        {
            if (fullStates.Count <= tickID || tickID < 0)
                return null;

            return fullStates[tickID];
        }

        public PhyFullState AddFullState()
        {
            // For example, with three ticks recorded, the new tick gets tickID 3 and lands at
            // index 3.
            PhyFullState fullState = new PhyFullState(fullStates.Count);
            fullStates.Add(fullState);
            return fullState;
        }
    }


    public class ECSDebugContext : GlobalComponent
    {
        public bool view = false;
        public string filename;
        public string compareFilename;
        public bool save = false;
        public bool viewLastTick;
        public int viewTickID;
        public Color curColor;
        public Color compareColor;

        public bool rollback = false;

        [System.NonSerialized]
        public PhyHistoryFullState fullStates;
        [System.NonSerialized]
        public PhyHistoryFullState compareFullStates;
        private int lastViewTickID;

        GameObject curStateRoot;
        GameObject compareStateRoot;
        public override void Init()
        {
            fullStates = new PhyHistoryFullState();
            // A missing compare file yields an empty history, so GetFullState on it returns null.
            compareFullStates = TryGetHistoryFullState(compareFilename);
            curStateRoot = new GameObject("FullState");
            compareStateRoot = new GameObject("CompareFullState");
        }

        public PhyHistoryFullState TryGetHistoryFullState(string filename)
        {
            if (File.Exists(filename))
            {
                StreamReader file = File.OpenText(filename);
                PhyHistoryFullState fullStates = new PhyHistoryFullState();
                // The reader is closed even if deserialisation throws, and the exception still
                // reaches the caller.
                try {
                    fullStates = JsonConvert.DeserializeObject<PhyHistoryFullState>(file.ReadToEnd());
                }
                finally
                {
                    file.Close();
                }
                return fullStates;
            }
            return new PhyHistoryFullState();
        }


        public override GlobalComponentType ComponentType { get { return GlobalComponentType.GCT_ECSDebugContext; } }
        /// <summary>
        /// tickID must be a tick recorded this session. Rollback asserts a state exists and uses
        /// each state's GameObject reference, which needs a Rigidbody.
        /// </summary>
        public void Rollback(int tickID)
        {
            PhyFullState rollbackState = fullStates.GetFullState(tickID);
            Logger.Assert(rollbackState != null);
            foreach (var state in rollbackState.phyStates)
            {
                GameObject gameObject = state.reference;
                Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();

                // Both the Rigidbody and the Transform are set so the body sits at the recorded
                // pose at once; its velocities are then restored.
                rigidbody.position = state.position;
                rigidbody.rotation = state.quaternion;

                gameObject.transform.position = state.position;
                gameObject.transform.rotation = state.quaternion;

                rigidbody.velocity = state.velocity;
                rigidbody.angularVelocity = state.angularVelocity;
            }
        }

        public void Save(string filename)
        {
            // CreateText overwrites any existing file.
            StreamWriter file = File.CreateText(filename);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Formatting = Formatting.Indented;
            try {
                file.Write(JsonConvert.SerializeObject(fullStates, settings));
            }
            finally{
                file.Close();
            }
        }

        void RenderPhyState(PhyFullState state, Color color, GameObject root)
        {
            // Object.Destroy takes effect at the end of the frame, so the old children briefly
            // coexist with the new ones.
            var child = root.transform.GetEnumerator();
            while (child.MoveNext())
            {
                Object.Destroy((child.Current as Transform).gameObject);
            }

            foreach (var info in state.phyStates)
            {
                GameObject gameObject = new GameObject(info.name);
                gameObject.transform.position = info.position;
                gameObject.transform.rotation = info.quaternion;
                gameObject.transform.localScale = info.scale;
                gameObject.transform.parent = root.transform;
                BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
                boxCollider.center = info.center;
                boxCollider.size = info.size;
                // Marked as triggers so the replay boxes take no part in collisions with live
                // bodies.
                boxCollider.isTrigger = true;
            }
        }

        public void Render(int tickID)
        {
            // Rebuilding is skipped while the requested tick matches the last one drawn.
            if (lastViewTickID == tickID)
                return;

            PhyFullState fullState = fullStates.GetFullState(tickID);
            PhyFullState compareState = compareFullStates.GetFullState(tickID);

            if (fullState != null)
            {
                RenderPhyState(fullState, curColor, curStateRoot);
            }

            if (compareState != null)
            {
                RenderPhyState(compareState, curColor, compareStateRoot);
            }
            lastViewTickID = tickID;
        }

        public void Update()
        {
            // save works as a one-shot request flag and is reset after writing.
            if (save)
            {
                Save(filename);
                save = false;
            }

            if (view)
            {
                // viewLastTick follows TimeCounter.TickID on every update; otherwise the fixed
                // viewTickID is drawn.
                if (viewLastTick)
                {
                    Render(TimeCounter.TickID);
                }
                else
                {
                    Render(viewTickID);
                }
            }
        }
    }

    public class ECSDebugSystem : EntityLogicSystem
    {
        public override EntitySystemType GetEntitySystemType() { return EntitySystemType.EST_ECSDebugSystem; }
        public override void LevelInit(Level level)
        {
            Tick(0);
        }

        public override void Tick(int tickID) {

        }
    }
}
