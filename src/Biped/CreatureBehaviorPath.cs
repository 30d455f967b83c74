/*
 * A Cinemachine path whose waypoints are paired by index with scripted atom moves. An index past
 * the end of atomMoves yields an idle move with zero duration.
 */
using UnityEngine;
using Cinemachine;
namespace Biped
{
    public class CreatureBehaviorPath : CinemachinePath
    {
        public CreatureAtomMove[] atomMoves;
        
        public CreatureAtomMove GetAtomMove(int index)
        {
            if (atomMoves.Length <= index)
            {
                return new CreatureAtomMove(AIMoveType.AMT_IDLE, 0f);
            }
            return atomMoves[index];
        }
    }
}
