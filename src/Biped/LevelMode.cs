/*
 * Base game mode that tracks the level's players and groups them into TeamState entries keyed by
 * teamID, within maxTeamCount teams of at most maxPlayerPreTeam members. Level calls Initialize
 * and ModeStart in Start, AddPlayer and RemovePlayer for non-NPC creatures, Tick once per
 * simulation tick at 1/60 s, Render each frame and Dispose on destroy. The other virtual hooks
 * return fixed defaults for subclasses to override.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class LevelMode : MonoBehaviour
    {
        [ReadOnly]
        public Level level;

        [System.NonSerialized]
        public List<Creature> players = new List<Creature>();

        [System.NonSerialized]
        public Dictionary<int, TeamState> teamStates = new Dictionary<int, TeamState>();

        public int maxTeamCount;
        public int maxPlayerPreTeam;

        public GameObject creatureCameraUIPrefab;
        public GameObject[] creatureUIPrefabs;

        /// <summary>
        /// Replaces both collections, so players and teams from before are dropped, and registers
        /// this mode with the UI data helper.
        /// </summary>
        public virtual bool Initialize(Level l)
        {
            level = l;
            players = new List<Creature>();
            teamStates = new Dictionary<int, TeamState>();

            GameUIDataUtil.GetInstance().SetLevelMode(this);
            return true;
        }

        public virtual bool ModeStart()
        {
            Reset();

            return true;
        }

        public virtual bool Reset()
        {
            return true;
        }


        public virtual void OnPlayerDie()
        {

        }

        public virtual void OnPlayerRespawn()
        {

        }

        public int TeamCount { get { return teamStates.Count; } }
        public virtual bool IsValid { get { return true; } }

        /// <summary>
        /// A creature is listed only after its team accepts it. Its team UI prefab is chosen by
        /// teamID when the array is long enough, and camera UI is added only for local players.
        /// </summary>
        public virtual bool AddPlayer(Creature creature)
        {
            if (!AddToTeam(creature))
                return false;
            players.Add(creature);
            if (creatureUIPrefabs != null && creatureUIPrefabs.Length > creature.teamID)
            {
                creature.creatureUI.InstantiateUI(creatureUIPrefabs[creature.teamID]);
            }
            if (creatureCameraUIPrefab != null && creature.IsLocalPlayer)
            {
                creature.creatureUI.InstantiateCameraUI(creatureCameraUIPrefab);
            }
            return true;
        }

        /// <summary>
        /// A new team is created only while fewer than maxTeamCount exist, then the member limit is
        /// checked; with maxTeamCount 2 and teams 0 and 1 present, teamID 5 is refused. With either
        /// limit at 0 every creature is refused.
        /// </summary>
        public virtual bool AddToTeam(Creature creature)
        {
            TeamState teamState = null;
            if (!teamStates.TryGetValue(creature.teamID, out teamState))
            {
                if (teamStates.Count >= maxTeamCount)
                {
                    return false;
                }
                teamState = new TeamState();
                teamStates.Add(creature.teamID, teamState);
            }

            if (teamState.members.Count >= maxPlayerPreTeam)
            {
                return false;
            }
            teamState.AddMember(creature);

            return true;
        }

        /// <summary>
        /// Returns true even when the creature was not listed; teams left empty stay in teamStates,
        /// so TeamCount does not fall.
        /// </summary>
        public virtual bool RemovePlayer(Creature creature)
        {
            players.Remove(creature);
            RemoveFromTeam(creature);

            return true;
        }

        public virtual bool RemoveFromTeam(Creature creature)
        {
            TeamState teamState = null;
            if (teamStates.TryGetValue(creature.teamID, out teamState))
            {
                teamState.RemoveMember(creature);
                return true;
            }
            return false;
        }

        public virtual void Tick(float deltaTime)
        {
            TickTeam(deltaTime);
        }

        public virtual void Render(float deltaTime, float mix)
        {
        }

        /// <summary>
        /// Ticks every team with the same step the level passes in.
        /// </summary>
        public virtual void TickTeam(float deltaTime)
        {
            foreach( KeyValuePair<int, TeamState> kv in teamStates )
            {
                kv.Value.Tick(deltaTime);
            }
        }

        public virtual bool IsStart { get { return false; } }
        public virtual bool IsFinish { get { return false; } }

        public virtual void Dispose()
        {
        }
    }
}
