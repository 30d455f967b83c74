/*
 * Child node that only reports its menu type as the FaceBook level-select child.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;

namespace Biped
{
    public class FaceBookSelectLevelNode : GameUIChildNode
    {
        public override ChildMenuType menuType
        {
            get { return ChildMenuType.ChildMenu_FaceBook_Select_Level; }
        }
    }
}
