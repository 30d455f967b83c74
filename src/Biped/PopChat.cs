/*
 * Base for the pop chats that PopChatSystem registers per target; SetTargetTransform does nothing
 * here and subclasses override it.
 */
using UnityEngine;

namespace Biped
{
    public class PopChat : PopChatDisplayable
    {

        #region **************************** Main

        public static int nextID = 1;
        public int uniqueID;

        public virtual void SetTargetTransform(Transform t)
        {
            return;
        }
        
        #endregion
    }
}
