/*
 * Second finish screen node for rhythm mode; its only behaviour is reporting its menu type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Biped.Util;

namespace Biped
{
    public class RhythmModeFinishUINode2 : GameUIBaseNode
    {
        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Gaming_Finish_Rhythm_Node_2; } }
    }
}
