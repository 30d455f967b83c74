/*
 * Declares the trophy backend contract, which registers trophies and unlocks them by integer ID,
 * plus an internal enum of trophy categories numbered explicitly from 1 to 8.
 */
namespace Biped
{
    public interface TrophyImpl
    {
        void UnLockTrophy(int trophyId);
        void RegisterTrophy();
    }

    internal enum TrophyType
    {
        PassLevel = 1,
        PassLevelInTime = 2,
        ChallengeScore = 3,
        PassLevelDead = 4,
        UnLockSuit = 5,
        CollectMetal = 6,
        PassAllSingleLevel = 7,
        PassAllChallengeLevel = 8
    }
}
