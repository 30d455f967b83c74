/*
 * When Unity calls Awake, this asks the shared GameLevelInfoLoader instance to run LoadLevel.
 */
using SRF;

namespace Biped
{
    public class SRDebugLevelListPage : SRMonoBehaviourEx
    {
        void Awake()
        {
            GameLevelInfoLoader.instance.LoadLevel();
        }
    }
}
