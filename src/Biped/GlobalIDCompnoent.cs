/*
 * Holds a static player index counter that starts at 1 and that Reset returns to 1.
 */
using UnityEngine;

namespace Biped
{
    public class GlobalIDCompnoent : SimpleSingleton<GlobalIDCompnoent>
    {
        public static uint nextPlayerIdx = 1;
		public static void Reset()
        {
            nextPlayerIdx = 1;
        }

        private uint nextLocalId;

        private uint nextStaticId;
        private uint nextStaticNpcID;
        private uint nextDynamicID;
	}
}
