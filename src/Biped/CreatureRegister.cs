/*
 * Tracks the creatures in play in separate lists, holds a death count and answers proximity
 * queries against a list of player positions. Init builds the lists and stores this object in a
 * static field, and the static query methods read through that field, so Init has to run before
 * any of them is called. The 2D queries drop the height of both points before measuring, and
 * NearestSqrDistance measures in full 3D.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Rewired;
using Photon.Realtime;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using DG.Tweening;
namespace Biped
{
    public class CreatureRegister : GlobalComponent
    {
        public List<Creature> players;
        public List<Creature> localPlayers;
        public List<Creature> otherPlayers;

        public List<Creature> npcs;
        public List<Vector3> playerPos = new List<Vector3>();
        public int loadDeadCnt;
        public int curDeadCnt;
        /// <summary>
        /// Sum of the two death counters, so deaths loaded at start and deaths counted during play
        /// are reported as one total.
        /// </summary>
        public int deadCount { get{
            return loadDeadCnt + curDeadCnt;
        }
        }
        static CreatureRegister instance;
        public override void Init()
        {
            players = new List<Creature>();
            localPlayers = new List<Creature>();
            npcs = new List<Creature>();
            otherPlayers = new List<Creature>();
            base.Init();
            instance = this;
        }

        public override GlobalComponentType ComponentType { get { return GlobalComponentType.GCT_CreatureRegister; } }

        #region static function
        /// <summary>
        /// Returns the true (not squared) horizontal distance to the nearest entry in playerPos,
        /// despite the local name. With an empty list it returns float.MaxValue.
        /// </summary>
        public static float NearestDistance2D(Vector3 pos)
        {
            pos.y = 0;
            float minSqr = float.MaxValue;
            for (int i = 0; i < instance.playerPos.Count; i++)
            {
                Vector3 posTemp = instance.playerPos[i];
                posTemp.y = 0;
                float sqrDist = Vector3.Distance(posTemp, pos);
                if (minSqr > sqrDist)
                {
                    minSqr = sqrDist;
                }
            }

            return minSqr;
        }
        /// <summary>
        /// Compares squared values against distance squared. For example, distance 5 becomes 25,
        /// and a point at horizontal offset (3, 4) gives 9 + 16 = 25, which is not below 25, so it
        /// returns false. An empty list also returns false.
        /// </summary>
        public static bool IsNearestInDistance2D(Vector3 pos,float distance)
        {
            if (instance == null)
            {
                return false;
            }
            pos.y = 0;
            float minSqr = float.MaxValue;
            for (int i = 0; i < instance.playerPos.Count; i++)
            {
                Vector3 posTemp = instance.playerPos[i];
                posTemp.y = 0;
                float sqrDist = Vector3.SqrMagnitude(posTemp - pos);
                if (minSqr > sqrDist)
                {
                    minSqr = sqrDist;
                }
            }
            return minSqr < distance * distance;
        }
        /// <summary>
        /// Squared 3D distance, height included. Callers compare it against squared thresholds.
        /// </summary>
        public static float NearestSqrDistance(Vector3 pos)
        {
            float minSqr = float.MaxValue;
            for (int i = 0; i < instance.playerPos.Count; i++)
            {
                float sqrDist = Vector3.SqrMagnitude(instance.playerPos[i] - pos);
                if (minSqr > sqrDist)
                {
                    minSqr = sqrDist;
                }
            }

            return minSqr;
        }
        #endregion
    }
}
