/*
 * Finish screen node for rhythm mode whose only behaviour is reporting its menu type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Biped.Util;

namespace Biped
{
    public class RhythmModeFinishUINode1 : GameUIBaseNode
    {
        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Gaming_Finish_Rhythm_Node_1; } }
    }
}
