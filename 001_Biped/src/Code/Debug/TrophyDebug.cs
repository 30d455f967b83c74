using Code.Gameplay.Shared;
using Code.Meta.Features.ConfigDatas;
using Code.Meta.Features.ConfigDatas.Scripts;
using Code.Meta.Features.Inventory.Scripts.Player;
using Code.Meta.Features.Rewards.Scripts;
using Code.Mission;
using DG.Tweening;
using UnityEngine;

namespace Code.Debug {
    /// <summary>
    /// Has no behaviour. Unity still calls the empty Update each frame.
    /// </summary>
    public class TrophyDebug : MonoBehaviour{
        private void Update() {

        }
    }
}
