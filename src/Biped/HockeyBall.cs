/*
 * Plain data component holding a ball's control flags, frame counters and controlling creature.
 */
using UnityEngine;

namespace Biped
{
    public class HockeyBall : MonoBehaviour
    {
        public bool inControl;
        public int inControlFrame;
        public int outControlFrame;
        public Creature controlBy;
    }
}
