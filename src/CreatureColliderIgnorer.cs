/*
 * Data-only component listing colliders that should stop colliding with creatures of a given type
 * and gender; CreatureColliderIgnorerSystem applies it.
 */
using System.Collections.Generic;
using UnityEngine;
using Biped;

public class CreatureColliderIgnorer : EntityLogicComponent
{
    [HideInInspector]
    public bool handled = false;
    public PlayerType creatureType;
    public PlayerGender creatureGender;  //若不是玩家，不需要区分性别设为default即可
    public List<Collider> ignoreList = new List<Collider>();
    public override EntityComponentType ComponentType
    {
        get { return EntityComponentType.ECT_CreatureColliderIgnorer; }
    }
}
