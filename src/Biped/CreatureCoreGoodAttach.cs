/*
 * Links a creature's core attach part to its CreatureGoodAttach owner and caches the creature's
 * attachMaterial at construction.
 */
using DG.Tweening;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 角色精致持拿组件，核心部分
    /// </summary>
    public class CreatureCoreGoodAttach
    {
        public CreatureGoodAttach attach;
        public CreatureAttachMaterial attachMaterial;
        public CreatureCoreGoodAttach(CreatureGoodAttach cGA)
        {
            this.attach = cGA;
            this.attachMaterial = cGA.creature.attachMaterial;
        }
    }
}
