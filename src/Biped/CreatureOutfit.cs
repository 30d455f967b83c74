/*
 * Keeps a creature's outfit assembled through OutfitManager. Awake subscribes RefreshOutfit to the
 * outfit-change event and runs it once, Init runs it again when a gender is set, and OnDestroy
 * removes the subscription.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureOutfit : CreatureBehaviourComponent {
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_CreatureOutfit; } }
        public List<Transform> sockets = new List<Transform>();
        public Transform wireless;

        private void Awake() {
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EOutfitChange, RefreshOutfit);
            RefreshOutfit(null);
        }

        /// <summary>
        /// The object argument is ignored and only matches the event callback signature. creature
        /// is fetched from the same GameObject while it is still null, and nothing is assembled if
        /// no Creature is found.
        /// </summary>
        public void RefreshOutfit(object o) {
            if (creature == null) {
                creature = gameObject.GetComponent<Creature>();
            }

            if (creature) {
                SimpleSingleton<OutfitManager>.GetInstance().AssembleCreature(this, (int)creature.playerGender);
            }
        }

        public override void Init(EntityID id, int tickID) {
            base.Init(id, tickID);

            // Init only re-assembles once a gender is set; the PG_Null case is left to the event
            // path.
            if (creature.playerGender != PlayerGender.PG_Null) {
                RefreshOutfit(null);
            }
        }

        /// <summary>
        /// Removes the handler that Awake registered, so later outfit events no longer call into
        /// this destroyed component.
        /// </summary>
        private void OnDestroy() {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EOutfitChange, RefreshOutfit);
        }
    }
}
