/*
 * Switches a set of rigidbodies between simulated and kinematic depending on how near player 1 or
 * player 2 is to a reference point, and only when not running as a client. A player's core within
 * m_minDetectRangeC keeps the bodies simulated and pushes a deadline m_SleepTicksNearPlayer ticks
 * ahead. Once out of range, the bodies stay simulated until that deadline passes. Enabling the
 * object sets a longer first deadline of m_SleepTicks ticks.
 */
using UnityEngine;

namespace Biped
{
    public class DisableRBRangeComponent : EntityLogicComponent
    {
        [SerializeField]
        private Transform m_pointForDistance = null;
        [SerializeField]
        private Rigidbody[] m_rigidbodies = null;
        [SerializeField]
        private float m_minDetectRangeC = 7;
        [SerializeField]
        private int m_SleepTicks = 600;
        [SerializeField]
        private int m_SleepTicksNearPlayer = 100;

        private CreatureRegisterSystem registerSys;

        private bool m_isActive;
        private int _currentSleapTick;
        private bool m_isSettled;
        private bool m_isUpdateFirst;

        public override EntityComponentType ComponentType => EntityComponentType.EST_DisableRBRange;

        private void OnEnable()
        {
            if (m_isSettled)
            {
                return;
            }

            // On the first enable the rigidbodies go kinematic at once. The deadline then makes
            // the next Tick switch them back on for m_SleepTicks ticks (600 by default).
            _currentSleapTick = (TimeCounter.TickID + m_SleepTicks);

            if (!m_isUpdateFirst)
            {
                m_isUpdateFirst = true;
                m_isActive = false;
                UpdateRB();
            }
        }
        private void OnDisable()
        {
            // Once a disable happens after the deadline has passed, later enables no longer
            // restart the grace period.
            m_isSettled = _currentSleapTick < TimeCounter.TickID;
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            registerSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;

            UpdateRB();
        }

        public override void Tick(int tickID)
        {
            Creature player01 = registerSys.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P1);
            Creature player02 = registerSys.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P2);

            // While either player is dead, the tick is skipped and the rigidbodies keep their
            // current state.
            if ((player01 != null && player01.creatureStatus.isDead) ||
                (player02 != null && player02.creatureStatus.isDead))
            {
                return;
            }

            m_isActive = NearbyPlayer(player01) || NearbyPlayer(player02);

            if (m_isActive)
            {
                _currentSleapTick = (TimeCounter.TickID + m_SleepTicksNearPlayer);
            }

            // After a player leaves range, the bodies stay simulated until the deadline, which is
            // m_SleepTicksNearPlayer ticks (100 by default) after the last tick a player was near.
            m_isActive |= (TimeCounter.TickID < _currentSleapTick);

            UpdateRB();
        }

        private void UpdateRB()
        {
            if (!Game.isClient)
            {
                foreach (var rb in m_rigidbodies)
                {
                    rb.isKinematic = !m_isActive;
                }
            }
        }

        private bool NearbyPlayer(Creature player)
        {
            if (player == null)
            {
                return false;
            }

            // Compares squared distances, so no square root is needed. With a range of 7, the core
            // must be within 49 squared units.
            return (player.core.coreRig.transform.position - m_pointForDistance.position).sqrMagnitude < (m_minDetectRangeC * m_minDetectRangeC);
        }
    }
}
