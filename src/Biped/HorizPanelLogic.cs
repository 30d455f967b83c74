/*
 * Receives main-menu clicks for the shop, single-player, two-player, challenge mode and
 * achievements buttons. Each handler only logs its own name to the Unity console, and Start and
 * Update do nothing.
 */
using UnityEngine;

namespace Biped
{
    public class HorizPanelLogic : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        // 点击商城按钮
        public void OnClickShop()
        {
            Debug.Log("OnClickShop");
        }

        // 点击单人模式
        public void OnClickSingleMode()
        {
            Debug.Log("OnClickSingleMode");
        }

        // 点击双人模式按钮
        public void OnClickDoubleMode()
        {
            Debug.Log("OnClickDoubleMode");
        }

        // 点击挑战模式按钮
        public void OnClickMiniGame()
        {
            Debug.Log("OnClickMiniGame");
        }

        // 点击成就按钮
        public void OnClickAchievement()
        {
            Debug.Log("OnClickAchievement");
        }

    }
}
