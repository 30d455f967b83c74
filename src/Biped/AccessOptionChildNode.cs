/*
 * Keeps a checked flag in step with whether an assigned overlay object is shown.
 */
using UnityEngine;

namespace Biped
{
    public class AccessOptionChildNode : MonoBehaviour
    {
        private bool bCheck;
        public GameObject blackOpt;
        public bool IsAccessCheck() { return bCheck; }
        public void SetAccessOption(bool bCh)
        {
            // With no overlay assigned, the call does nothing and the flag keeps its old value.
            if (blackOpt != null)
            {
                bCheck = bCh;
                blackOpt.SetActive(bCh);
            }
        }
    }
}
