/*
 * Keeps a team's creatures and a score; Tick calls UpdateScore, which sets score to zero.
 */
using System.Collections.Generic;

namespace Biped
{
    public class TeamState
    {
        public List<Creature> members;
        public int score;

        public TeamState()
        {
            members = new List<Creature>();
            score = 0;
        }

        public void AddMember(Creature member)
        {
            members.Add(member);
        }

        public void RemoveMember(Creature member)
        {
            // List.Remove drops only the first matching entry, and AddMember accepts duplicates.
            members.Remove(member);
        }

        public void Tick(float deltaTime)
        {
            UpdateScore();
        }

        public void UpdateScore()
        {
            score = 0;
        }
    }
}
