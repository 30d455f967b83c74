/*
 * When activated, plays a gender-specific sound event on the core of each creature currently held
 * by the sibling CreatureCountChecker. Start must have run to fetch the checker before Activate is
 * called.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(CreatureCountChecker))]
    public class CreatureVoiceTrigger : MonoBehaviour
    {
        public string boyEvtName = "";
        public string girlEvtName = "";

        private CreatureCountChecker checker;
        void Start()
        {
            checker = GetComponent<CreatureCountChecker>();
        }

        public void Activate()
        {
            for(var i = 0;i < checker.creatureList.Count;++i)
            {
                var creature = checker.creatureList[i];
                var name = "";
                // Creatures with a gender other than boy or girl get no sound. An empty event name
                // for a gender also skips playback.
                if(creature.playerGender == PlayerGender.PG_Boy)
                {
                    name = boyEvtName;
                }
                else if(creature.playerGender == PlayerGender.PG_Girl)
                {
                    name = girlEvtName;
                }
                if(name != "")
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(name, creature.core.coreRig.gameObject);
                }
            }
        }
    }
}
