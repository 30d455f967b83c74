/*
 * An empty subclass of BubblePopChat that adds no members of its own.
 */
using UnityEngine;

namespace Biped
{
    public class OverlayPopChat : BubblePopChat
    {
        #region **************************** Main

        #endregion
    }
}
