/*
 * Holds creature initialization and execution counters on a global component. The fields are
 * NonSerialized, so Unity does not save them, and Init adds nothing beyond the base call.
 */
using UnityEngine;

namespace Biped
{
    [EnsureGlobalComponent(GlobalComponentType.GCT_CreatureLogic)]
    public class CreatureLogic : GlobalComponent {
        public override GlobalComponentType ComponentType { get { return GlobalComponentType.GCT_CreatureLogic; } }

        [System.NonSerialized]
        public int initializePlayerCount;
        [System.NonSerialized]
        public int initializeNPCCount;
        [System.NonSerialized]
        public int executionTick;
        [System.NonSerialized]
        public int executionPlayerCount;
        [System.NonSerialized]
        public int executionNPCCount;

        public override void Init() {
            base.Init();
        }
    }
}
