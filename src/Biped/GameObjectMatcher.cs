/*
 * Decides whether a GameObject counts as a match from its layer and its tags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [System.Serializable]
    public class GameObjectMatcher
    {
        /// <summary>
        /// -1 sets every bit, so all layers pass by default.
        /// </summary>
        public LayerMask layerMask = -1;
        [TagSelectorAttribute]
        public string tag = "";
        [TagSelectorAttribute]
        public List<string> tagList = new List<string>();
        public bool IsMatching(GameObject o)
        {
            //层符合，必要条件
            if (((1 << o.layer) & layerMask) == 0)
            {
                return false;
            }
            // Any one tag in tagList is enough. When none of them match, the check falls through
            // to tag, so an empty tag still accepts the object.
            if (tagList != null && tagList.Count > 0)
            {
                for (int i=0;i<tagList.Count;++i)
                {
                    if (o.CompareTag(tagList[i]))
                        return true;
                }
            }
            if (tag == "")
            {
                return true;
            }

            return o.CompareTag(tag);
        }


    }
}
